/*
 * Builds a fully transparent full-screen image from the tutorial arrow prefab under the tutorial
 * UI switch transform when the action starts, and destroys it on cancel.
 */
using UnityEngine;

namespace Miroza.Tutorial
{
    public class MaskWaitTutorialAction : TutorialAction
    { 
        private GameObject _mask;

        protected override void Init()
        {
            _mask = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Tutorial/TutorialArrow", false));
            // Kept inactive while it is reparented and sized, then shown at the end.
            _mask.SetActive(false);
            RectTransform rect = _mask.GetComponent<RectTransform>();
            rect.SetParent(TutorialUIManager.Instance.SwitchTransform);
            // Pivot and position at zero put the bottom-left corner at the origin, so a 1920x1080
            // screen gives a 1920x1080 rect from there.
            rect.pivot = Vector2.zero;
            rect.position = Vector3.zero;
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            // Alpha 0 makes the image invisible.
            _mask.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0);
            _mask.SetActive(true);
        }

        protected override void Cancel()
        {
            GameObject.Destroy(_mask);
        }
    }

}
