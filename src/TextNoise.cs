/*
 * Every frameCount frames, writes four new random values between 0 and 1000 into the material's
 * _RandomNum vector, giving the text shader a stepped noise seed.
 */
using UnityEngine;


public class TextNoise : MonoBehaviour
{
    public Material mat;

    public int frameCount;

    private int counter;

    private Vector4 v;


    void Update()
    {
        if (counter <= 0)
        {
            v.x = Random.Range(0, 1000f);
            v.y = Random.Range(0, 1000f);
            v.z = Random.Range(0, 1000f);
            v.w = Random.Range(0, 1000f);

            mat.SetVector("_RandomNum", v);

            counter = frameCount;
        }
        counter--;
    }
}
