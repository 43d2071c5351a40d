/*
 * Static helpers for the explore scene. GetAngle gives a signed angle around the y axis,
 * GetCircleRelaCircle classifies two circles, and GetMinDistance measures from a point to a line
 * in the x–z plane. SetMaterial walks a transform tree and swaps the materials of every renderer
 * that carries an ExploreMatSet. It uses that component's _state to know when the current
 * materials are ones it generated itself.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

//StaticTools
public class ExploreUtils : MonoBehaviour
{
    /// <summary>
    /// Get angle by relaview posit to (0,0)
    /// </summary>
    public static float GetAngle(Vector3 from, Vector3 to)
    {
        // Vector3.Angle gives 0–180, and the sign of the cross product's y picks between that
        // value and 360 minus it. Example: from (1,0,0) to (0,0,1) has cross y -1, giving 90. To
        // (0,0,-1) has y 1, giving 270. Equal directions give 360.
        if (Vector3.Cross(from, to).y < 0)
        {
            return Vector3.Angle(from, to);
        }
        else
        {
            return 360 - Vector3.Angle(from, to);
        }
    }

    /// <summary>
    /// Get relationship between circle and circle
    /// </summary>
    /// <param name="c1Pos"></param>
    /// <param name="c1R"></param>
    /// <param name="c2Pos"></param>
    /// <param name="c2R"></param>
    /// <returns></returns>
    public static CircleRelaCircle GetCircleRelaCircle(Vector3 c1Pos, float c1R, Vector3 c2Pos, float c2R)
    {
        // Tangent uses Mathf.Approximately against the sum of the radii. Example: centres 5 apart
        // with radii 2 and 3 are tangent. Anything closer, including one circle inside the other,
        // counts as Intersect.
        float distanceBetweenCenter = Vector3.Distance(c1Pos, c2Pos);
        float distanceBetweenR = c1R + c2R;
        if (Mathf.Approximately(distanceBetweenCenter, distanceBetweenR))
        {
            return CircleRelaCircle.Tangent;
        }
        else if (distanceBetweenCenter > distanceBetweenR)
        {
            return CircleRelaCircle.Leave;
        }
        return CircleRelaCircle.Intersect;
    }

    /// <summary>
    /// Count point to line distance
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="lineStartPoint"></param>
    /// <param name="lineEndPoint"></param>
    /// <returns></returns>
    public static float GetMinDistance(Vector3 pos, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        float distance = 0f;
        // The y values are ignored and the line is infinite, not a segment. Equal x values are
        // handled first, so equal end points also take this branch.
        if (lineStartPoint.x == lineEndPoint.x)
        {
            distance = Mathf.Abs(pos.x - lineStartPoint.x);
            return distance;
        }
        else if (lineStartPoint.z == lineEndPoint.z)
        {
            distance = Mathf.Abs(pos.z - lineStartPoint.z);
            return distance;
        }

        // For the line z = A·x + B, the result is |A·x − z + B| / √(A² + 1). Example: the line
        // from (0,0) to (1,1) has A = 1 and B = 0, so the point (1, 0) is 1/√2 ≈ 0.707 away.
        float A = (lineEndPoint.z - lineStartPoint.z) / (lineEndPoint.x - lineStartPoint.x);
        float B = (lineEndPoint.x * lineStartPoint.z - lineStartPoint.x * lineEndPoint.z) / (lineEndPoint.x - lineStartPoint.x);
        distance = Mathf.Abs(A * pos.x - pos.z + B) / Mathf.Sqrt(A * A + 1);

        return distance;
    }

    /// <summary>
    /// Set shader material change
    /// </summary>
    /// <param name="t"></param>
    /// <param name="type"></param>
    public static void SetMaterial(Transform t, ExploreMatSet.State type)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            ExploreMatSet matSet = t.GetChild(i).GetComponent<ExploreMatSet>();
            if (null != matSet)
            {
                MeshRenderer mesh = t.GetChild(i).GetComponent<MeshRenderer>();
                // A child with ExploreMatSet but no MeshRenderer returns from the whole call, so
                // its later siblings and its own descendants are not processed.
                if (null == mesh)
                {
                    return;
                }

                // The sharedMaterials getter returns a new array, so the edits below take effect
                // only when the array is assigned back.
                Material[] matList = mesh.sharedMaterials;

                switch (type)
                {
                    case ExploreMatSet.State.Orgin:
                        // Orgin must have at least as many entries as the renderer has material
                        // slots.
                        for (int j = 0; j < matList.Length; j++)
                        {
                            matList[j] = matSet.Orgin[j];
                        }
                        break;
                    case ExploreMatSet.State.Alpha:
                        for (int j = 0; j < matList.Length; j++)
                        {
                            matList[j] = matSet.Alpha;
                        }
                        break;
                    case ExploreMatSet.State.Select:
                        //Select Mat
                        Material[] selectMaterial = new Material[matList.Length];
                        for (int j = 0; j < matList.Length; j++)
                        {
                            Material SelectMat = new Material(Shader.Find("Custom/DiffuseAddColor"));

                            switch (matList[j].shader.name)
                            {
                                case "Custom/DiffuseAddColor":
                                    //Select Color
                                    SelectMat.SetTexture("_MainTex", matList[j].mainTexture);
                                    SelectMat.SetColor("_Color", ExploreConstantData.Instance.BuildingSelectColor);
                                    break;
                                case "Unlit/Color":
                                    SelectMat.SetColor("_Color", matList[j].color);
                                    break;
                                default:
                                    break;
                            }

                            selectMaterial[j] = SelectMat;
                        }
                        matList = selectMaterial;
                        break;
                    default:
                        break;
                }
                // When the previous state was Select, the current materials were created by this
                // method, so they are destroyed before being replaced. Materials for other states
                // are kept.
                if (matSet._state == ExploreMatSet.State.Select)
                {
                    foreach (Material oldMat in mesh.sharedMaterials)
                    {
                        if (null != oldMat)
                        {
                            Object.Destroy(oldMat);
                        }
                    }
                }
                mesh.sharedMaterials = matList;
                matSet._state = type;
            }

            // The method recurses into every child that has children, whether or not the child had
            // an ExploreMatSet.
            if (t.GetChild(i).childCount > 0)
            {
                SetMaterial(t.GetChild(i), type);
            }
        }
    }

    public enum CircleRelaCircle
    {
        Leave = 0,
        Tangent = 1,
        Intersect = 2
    }
}
