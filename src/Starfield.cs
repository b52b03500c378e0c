/*
 * Builds a repeatable field of star objects inside a box centred on this transform. The box is
 * sized by bounds, and the seed fixes the layout.
 */
using UnityEngine;

public class Starfield : MonoBehaviour
{
    public int maxStars;
    public GameObject prefabStar;
    public Vector3 bounds;
    public float minScale;
    public float maxScale;
    public Transform[] list;
    public int seed = 9521;

    public void Generate()
    {
        // Children are destroyed from the last index down, so the remaining indices stay valid
        // during the loop.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        // The same seed gives the same layout. The order of the calls is x, y, z, then scale for
        // each star, and changing that order changes every star.
        System.Random rnd = new System.Random(seed);
        list = new Transform[maxStars];
        for (int i = 0; i < maxStars; i++)
        {
            GameObject newRock = Instantiate(prefabStar, transform.position +
                new Vector3(bounds.x * getRandomPercent(rnd) * 0.5f,
                bounds.y * getRandomPercent(rnd)*0.5f, 
                bounds.z * getRandomPercent(rnd)*0.5f),
                Quaternion.identity, transform);
            list[i] = newRock.transform;
            // (p + 1) * 0.5 maps the -1..1 random value onto 0..1, giving a scale between minScale
            // and maxScale.
            list[i].localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, (getRandomPercent(rnd) + 1) * 0.5f);
            list[i].gameObject.isStatic = true;
            list[i].gameObject.layer = gameObject.layer;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, bounds);
    }

	/// <summary>
	/// Returns a value from -1.000 to 0.999 in steps of 0.001. Multiplied by half a bounds axis, it
	/// places a star within the box.
	/// </summary>
	float getRandomPercent(System.Random r)
	{
		return (r.Next(-1000, 1000) * 0.001f);
	}
}
