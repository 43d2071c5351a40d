// Stand-in for UnityEngine's Behaviour (plain C#): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _onEnabled;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (_awoken && _gameObject.IsLive)
                    Lifecycle.EnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject.activeInHierarchy; }
        }
    }
}
