// Stand-in for UnityEngine.EventSystems' EventSystem: the current one and its selected object.
// Nothing reads devices; the host or a test calls the handlers the way Unity's EventSystem would.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private GameObject _currentSelected;

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        protected virtual void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
