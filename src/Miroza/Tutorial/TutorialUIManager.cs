using UnityEngine;

namespace Miroza.Tutorial
{
    /// <summary>
    /// Holds what the tutorial shows over the game: the masks of the running step under
    /// SwitchTransform and the focus pointer, a copy of the arrow prefab.
    /// </summary>
    public class TutorialUIManager : MonoBehaviour
    {
        private static TutorialUIManager _instance;

        public static TutorialUIManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("TutorialUIManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<TutorialUIManager>();
                }
                return _instance;
            }
        }

        public Transform SwitchTransform;

        private Transform _pointer;
        private Transform _pointerTarget;
        private Transform _pointerEndTarget;
        private float _pointerTime;

        void Awake()
        {
            gameObject.AddComponent<Canvas>();
            SwitchTransform = new GameObject("Switch").transform;
            SwitchTransform.SetParent(transform, false);
        }

        /// <summary>
        /// Hides the guide, so the player sees what lies under it.
        /// </summary>
        public void Hide()
        {
            SwitchTransform.gameObject.SetActive(false);
        }

        public void Show()
        {
            SwitchTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Points at target, turned by angle degrees; with isMove and an end target it slides from
        /// target to endTarget over and over.
        /// </summary>
        public void ShowFocusPointerMoveToPoint(RectTransform target, Canvas rootCanvas, float angle, RectTransform endTarget, bool isMove)
        {
            if (_pointer == null)
            {
                _pointer = Instantiate(Resources.Load<GameObject>("Tutorial/TutorialArrow")).transform;
                _pointer.SetParent(SwitchTransform, false);
            }
            _pointer.gameObject.SetActive(true);
            _pointer.position = target.position;
            _pointer.eulerAngles = new Vector3(0, 0, angle);
            _pointerTarget = target;
            _pointerEndTarget = isMove ? endTarget : null;
            _pointerTime = 0;
        }

        public void HideFocusPointer()
        {
            if (_pointer != null)
            {
                _pointer.gameObject.SetActive(false);
            }
            _pointerTarget = null;
            _pointerEndTarget = null;
        }

        void Update()
        {
            if (_pointerEndTarget != null)
            {
                _pointerTime = Mathf.Repeat(_pointerTime + Time.deltaTime, 1f);
                _pointer.position = Vector3.Lerp(_pointerTarget.position, _pointerEndTarget.position, _pointerTime);
            }
        }
    }
}
