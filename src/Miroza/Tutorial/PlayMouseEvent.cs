/*
 * Hides the tutorial UI while the primary pointer is held and shows it again on release, polling
 * once per frame in a coroutine hosted on TutorialUIManager until Cancel stops it.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine.Unity;
namespace Miroza.Tutorial
{
    public class PlayMouseEvent : TutorialEvent
    {
        private bool _update;
        public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
        {
            // Base setup runs before the polling coroutine starts.
            base.Init(manager,shootEvent);
            _update = true;
            TutorialUIManager.Instance.StartCoroutine(UpdateMouse());
        }

        private IEnumerator UpdateMouse()
        {
            // Cancel clears this flag, so the loop ends at the next frame's check.
            while (_update)
            {
                if (InputUtils.OnHeld(0))
                {
                    TutorialUIManager.Instance.Hide();
                }

                if (InputUtils.OnReleased(0))
                {
                    TutorialUIManager.Instance.Show();
                }
                yield return null;
            }
        }
        public override void Cancel()
        {
            _update = false;
            // Restores the UI in case it was cancelled mid-hold while hidden.
            TutorialUIManager.Instance.Show();
        }
    }
}
