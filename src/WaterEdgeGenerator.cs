/*
 * Builds a flat shoreline strip mesh from an ordered list of edge points. Each point gets a
 * horizontal sideways direction, and a band of quads is laid from the edge out by size along those
 * directions. CalcNormals does all the work in one call. It first fills normals from consecutive
 * point pairs, then averages neighbouring normals at each shared point so adjacent quads meet, and
 * finally writes vertices, UVs along the running edge length, per-vertex colours and triangles
 * into a new mesh on the MeshFilter. AddNode only grows pointList, so CalcNormals must be called
 * again to rebuild the mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterEdgeGenerator : MonoBehaviour
{
    /// <summary>
    /// When false, every computed normal is negated, so the strip extends to the other side of the
    /// edge line.
    /// </summary>
    public bool clockwise = true;
    /// <summary>
    /// When true, an extra quad joins the last point back to the first, and the first point's
    /// direction is averaged with that closing segment.
    /// </summary>
    public bool loop = true;
    public float size = 3.0f;
    /// <summary>
    /// Edge length per unit of U; a density of 2 makes U advance by 1 for every two units of edge.
    /// </summary>
    public float density = 1.0f;
    /// <summary>
    /// V coordinate given to the outer vertices; edge vertices get V 0.
    /// </summary>
    public float depth = 1f;
    public Vector3[] pointList;
    public Vector3[] normals;

    MeshRenderer mRenderer;
    MeshFilter mFilter;

    /// <summary>
    /// Expects at least one point and appends a copy of the last point raised by one unit, so the
    /// new node starts directly above the current end.
    /// </summary>
    public void AddNode()
    {
        Vector3 last = pointList[pointList.Length - 1];
        Vector3[] old = new Vector3[pointList.Length];
        for (int i = 0; i < pointList.Length; i++)
        {
            old[i] = pointList[i];
        }
        pointList = new Vector3[pointList.Length + 1];

        for (int i = 0; i < pointList.Length - 1; i++)
        {
            pointList[i] = old[i];
        }

        if (pointList.Length > 0)
        {
            pointList[pointList.Length - 1] = last + Vector3.up;
        }
    }

    /// <summary>
    /// Horizontal perpendicular to the segment from p2 to p1; for p1 - p2 = (1,0,0) the cross
    /// product with up is (0,0,1).
    /// </summary>
    Vector3 calcNormal(Vector3 p1, Vector3 p2)
    {
        return Vector3.Cross(p1 - p2, Vector3.up).normalized;
    }

    public void CalcNormals()
    {
        List<Vector3> list = new List<Vector3>();
        for (int i = 0; i < pointList.Length; i++)
        {
            list.Add(pointList[i]);
        }

        normals = new Vector3[pointList.Length];

        // Normal i belongs to the segment from point i to point i+1; the last index pairs the last
        // point with point 0, which is the closing segment of a loop.
        for (int i = 0; i < normals.Length; i++)
        {
            if (i >= normals.Length - 1)
            {
                normals[i] = calcNormal(list[0], list[i]);
            }
            else
            {
                normals[i] = calcNormal(list[i + 1], list[i]);
            }

            if (!clockwise)
            {
                normals[i] *= -1;
            }
        }

        // Needs a MeshFilter on the same object; when loop is set it also needs at least two
        // points, because the closing quad reads list[Count - 2].
        mFilter = GetComponent<MeshFilter>();

        Vector3 n = calcNormal(normals[0], normals[normals.Length - 1]);
        List<Vector3> myVertices = new List<Vector3>();
        List<Vector3> myNormals = new List<Vector3>();
        List<Vector2> myUvs = new List<Vector2>();
        List<Color> myColors = new List<Color>();

        List<int> tri = new List<int>();

        int triBase = 0;
        // Edge points get white with alpha 1 and outer points get black with alpha 0, so vertex
        // colour interpolates across the strip's width.
        Color clear = new Color(1, 1, 1, 1);
        Color solid = new Color(0, 0, 0, 0);

        float currentMag = 0;

        // One quad per segment from point i to i+1; a loop's closing quad is added after this
        // loop, so the final normal is only used for averaging here.
        for (int i = 0; i < normals.Length - 1; i++)
        {

            //pair the points up as needed
            Vector3 n1;
            Vector3 n2;
            if (!loop)
            {
                // In an open strip the first and last points have only one adjoining segment, so
                // they take that segment's normal unaveraged.
                if (i == 0)
                {
                    n1 = normals[i];
                }
                else
                {
                    n1 = (normals[i - 1] + normals[i]) * 0.5f;
                }


                if (i == normals.Length - 2)
                {
                    n2 = normals[normals.Length - 2];
                }
                else
                {
                    n2 = (normals[i] + normals[i + 1]) * 0.5f;
                }
            }
            else
            {
                if (i == 0)
                {
                    // The first point of a loop also touches the closing segment, whose normal is
                    // stored last.
                    n1 = (normals[normals.Length - 1] + normals[0]) * 0.5f;
                }
                else
                {
                    n1 = (normals[i - 1] + normals[i]) * 0.5f;
                }

                n2 = (normals[i] + normals[i + 1]) * 0.5f;
            }

            // Vertex order per quad is edge start, outer start, edge end, outer end; averaged
            // normals are renormalised so outer vertices sit exactly size away from their edge
            // points.
            myVertices.Add(list[i]);
            myVertices.Add(list[i] + n1.normalized * size);
            myVertices.Add(list[i + 1]);
            myVertices.Add(list[i + 1] + n2.normalized * size);

            //define UVs
            float mag = (list[i + 1] - list[i]).magnitude;
            myUvs.Add(new Vector2(currentMag / density, 0f));
            myUvs.Add(new Vector2(currentMag / density, depth));
            myUvs.Add(new Vector2((currentMag + mag) / density, 0f));
            myUvs.Add(new Vector2((currentMag + mag) / density, depth));
            currentMag += mag;

            //Define colors;
            myColors.Add(clear);
            myColors.Add(solid);
            myColors.Add(clear);
            myColors.Add(solid);

            //define normals
            myNormals.Add(Vector3.up);
            myNormals.Add(Vector3.up);
            myNormals.Add(Vector3.up);
            myNormals.Add(Vector3.up);

            //define triangles
            tri.Add(triBase);
            tri.Add(triBase + 1);
            tri.Add(triBase + 2);
            tri.Add(triBase + 2);
            tri.Add(triBase + 1);
            tri.Add(triBase + 3);

            triBase += 4;
        }

        if (loop)
        {
            // The closing quad from the last point to point 0 uses the same averaging as the
            // looped case, with the closing normal at index Count - 1.
            Vector3 n1 = (normals[list.Count - 2] + normals[list.Count - 1]) * 0.5f;
            Vector3 n2 = (normals[list.Count - 1] + normals[0]) * 0.5f;

            myVertices.Add(list[list.Count - 1]);
            myVertices.Add(list[list.Count - 1] + n1.normalized * size);
            myVertices.Add(list[0]);
            myVertices.Add(list[0] + n2.normalized * size);

            //define UVs
            float mag = (list[0] - list[list.Count - 1]).magnitude;
            myUvs.Add(new Vector2(currentMag / density, 0f));
            myUvs.Add(new Vector2(currentMag / density, depth));
            myUvs.Add(new Vector2((currentMag + mag) / density, 0f));
            myUvs.Add(new Vector2((currentMag + mag) / density, depth));
            currentMag += mag;

            //Define colors;
            myColors.Add(clear);
            myColors.Add(solid);
            myColors.Add(clear);
            myColors.Add(solid);

            //define normals
            myNormals.Add(Vector3.up);
            myNormals.Add(Vector3.up);
            myNormals.Add(Vector3.up);
            myNormals.Add(Vector3.up);

            //define triangles
            tri.Add(triBase);
            tri.Add(triBase + 1);
            tri.Add(triBase + 2);
            tri.Add(triBase + 2);
            tri.Add(triBase + 1);
            tri.Add(triBase + 3);
        }

        // A new Mesh is created and assigned on every call.
        Mesh m = new Mesh();
        m.SetVertices(myVertices);
        m.SetTriangles(tri, 0);
        m.SetUVs(0, myUvs);
        m.SetColors(myColors);
        m.SetNormals(myNormals);

        mFilter.mesh = m;
    }

    /// <summary>
    /// Normalised cross product of up with the difference between the first and last segment
    /// normals; with fewer than two normals it returns up.
    /// </summary>
    public Vector3 GetLoopNormal()
    {
        if (normals.Length > 1)
        {
            return calcNormal(normals[0], normals[normals.Length - 1]);
        }
        else
        {
            return Vector3.up;
        }
    }

    /// <summary>
    /// Averages four consecutive points starting one before index, wrapping at both ends: with five
    /// points and index 4, prev is 3, next wraps to 0 and after to 1.
    /// </summary>
    Vector3 getAvgPoint(ref List<Vector3> list, int index)
    {
        int prev = index - 1;
        int current = index;
        int next = index + 1;
        int after = index + 2;

        if (prev < 0)
        {
            prev = list.Count - 1;
        }

        if (next >= list.Count)
        {
            next = 0;
            after = 1;
        }
        else if (after >= list.Count)
        {
            after = 0;
        }

        return (list[prev] + list[current] + list[next] + list[after]) * 0.25f;
    }
}
