// Stand-in for UnityEngine's Renderer and MeshRenderer: materials as state, no drawing. material/materials hand back
// this renderer's own copies of the shared materials, made on first use, as in Unity.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] _shared = new Material[0];

        public Material sharedMaterial
        {
            get { return _shared.Length > 0 ? _shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_shared.Clone(); }
            set { _shared = (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return _shared.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _shared.Length; i++)
                    Own(i);
                return (Material[])_shared.Clone();
            }
        }

        Material Own(int i)
        {
            if (_shared[i] != null && _shared[i]._owner != this)
            {
                _shared[i] = new Material(_shared[i]);
                _shared[i].name += " (Instance)";
                _shared[i]._owner = this;
            }
            return _shared[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
