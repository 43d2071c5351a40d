using System;

namespace Miroza.Tutorial
{
    /// <summary>
    /// What a tutorial step waits for. Shoot ends the step; Cancel undoes what Init hooked.
    /// </summary>
    public abstract class TutorialEvent
    {
        private Action<TutorialEvent> _shootEvent;

        public virtual void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
        {
            _shootEvent = shootEvent;
        }

        public abstract void Cancel();

        protected void Shoot()
        {
            _shootEvent(this);
        }
    }
}
