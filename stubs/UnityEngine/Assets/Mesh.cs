// Stand-in for UnityEngine's Mesh: vertices and triangles as state, bounds worked out from the vertices.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];

        public int[] triangles = new int[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in _vertices)
                b.Encapsulate(v);
            bounds = b;
        }
    }
}
