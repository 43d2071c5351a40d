/*
 * On Awake, builds open cylinder side meshes, with no caps, and hands them to the MeshCollider of
 * named children under "Radius", sizing them from _objType and the gear type through
 * GearModuleManager. The meshes go only to colliders, not to renderers. GenerateMesh is the shared
 * builder, and after the switch GearMatUse resets the object's materials whatever the type.
 */
using UnityEngine;

public class CylinderMeshGenerator : MonoBehaviour
{
    /// <summary>
    /// Height used for the axis collider, whose radius is GearModuleManager._axisRadius.
    /// </summary>
    public static float _columnLen = 16f; //其实转轴半径传入的是内部半径,高度

    public GearObjType _objType;

    [Header("齿轮齿数或对应外径的大小")]
    public GearData.GearType _type;
    /// <summary>
    /// Degrees per side segment; 10 gives 36 segments and 72 vertices.
    /// </summary>
    private int _everyAngle = 10;
    private float _wheelThickness = 0.3f; //齿轮厚度
    private float _motorThickness = 4.2f; //马达厚度
    private float _springThickness = 1f; //弹簧厚度
    private float _escapeWheelThickness = 0.3f; //擒纵轮厚度

    public bool IsColumn { get { return _objType == GearObjType.GearAxis; } }

    private void Awake()
    {
        Transform mc = null;
        Transform mce = null;
        float radius = 0;
        float len = 0;
        // An _objType without a case gets no collider mesh but still has its materials reset.
        switch (_objType)
        {
            case GearObjType.GearAxis:
                Transform trObj = base.transform.FindChild("Radius/Circle");
                this.GenerateMesh(GearModuleManager._axisRadius, _columnLen, trObj);
                break;
            case GearObjType.GearWheel:
                mc = base.transform.FindChild("Radius/External");
                mce = base.transform.FindChild("Radius/Extended");

                radius = GearModuleManager.GetExternalRadiusByGear(_type);
                float radiuse = GearModuleManager.GetExtendedRadiusByGear(_type);

                // The groove is scaled to 0.24 times the internal radius on x and z with y fixed
                // at 0.4, so an internal radius of 5 gives (1.2, 0.4, 1.2).
                Vector3 s = Vector3.one * (0.24f * GearModuleManager.GetInternalRadiusByGear(_type));
                s.y = 0.4f;
                base.transform.FindChild("Groove").localScale = s;
                this.GenerateMesh(radius, _wheelThickness, mc);
                // Wheels get two colliders at the external and extended radii; the motor and
                // escape wheel give both children the external radius.
                this.GenerateMesh(radiuse, _wheelThickness, mce);
                break;
            case GearObjType.GearMotor:
                mc = base.transform.FindChild("Radius/External");
                mce = base.transform.FindChild("Radius/Extended");

                radius = GearModuleManager.GetExternalRadiusByGear(_type);
                this.GenerateMesh(radius, _motorThickness, mc);
                this.GenerateMesh(radius, _motorThickness, mce);
                break;
            case GearObjType.GearSpring:
                mc = base.transform.FindChild("Radius/External");
                radius = GearModuleManager.GetExternalRadiusByGear(_type);
                this.GenerateMesh(radius, _springThickness, mc);
                break;
            case GearObjType.EscapeWheel:
                mc = base.transform.FindChild("Radius/External");
                mce = base.transform.FindChild("Radius/Extended");

                radius = GearModuleManager.GetExternalRadiusByGear(_type);
                this.GenerateMesh(radius, _escapeWheelThickness, mc);
                this.GenerateMesh(radius, _escapeWheelThickness, mce);
                break;
        }

        GearMatUse.ResetNormalMatByObj(base.transform, true);
    }

    private void GenerateMesh(float radius, float thickness, Transform trObj)
    {
        int everyAngle = this._everyAngle;
        int segmentCount = 360 / everyAngle;
        Vector3[] vertices = new Vector3[segmentCount * 2];
        vertices[0] = Vector3.zero;
        // Vertices come in pairs at the same circle point, even index at -thickness/2 and odd at
        // +thickness/2; integer i / 2 puts pair k at k * 10 degrees, starting at (0, radius) with
        // sin on x.
        for (int i = 0; i < vertices.Length; i += 2)
        {
            float angle = i / 2 * everyAngle * Mathf.Deg2Rad;
            Vector3 point = new Vector3(radius * Mathf.Sin(angle), radius * Mathf.Cos(angle), 0f);
            point.z = -thickness * 0.5f;
            vertices[i] = point;
            point.z = thickness * 0.5f;
            vertices[i + 1] = point;
        }

        int[] triangles = new int[segmentCount * 6];
        int triIndex = 0;
        for (int segment = 0; segment < segmentCount; segment++)
        {
            int index = segment * 2;
            int next = index + 2;
            // The last segment wraps to pair 0: with 72 vertices, segment 35 starts at 70 and next
            // becomes 0.
            if (next >= vertices.Length)
            {
                next -= vertices.Length;
            }
            // Each segment is a quad of two triangles spanning the thickness.
            triangles[triIndex] = index;
            triangles[triIndex + 1] = index + 1;
            triangles[triIndex + 2] = next;
            triangles[triIndex + 3] = index + 1;
            triangles[triIndex + 4] = next;
            triangles[triIndex + 5] = next + 1;
            triIndex += 6;
        }

        var mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        trObj.GetComponent<MeshCollider>().sharedMesh = mesh;
    }
}
