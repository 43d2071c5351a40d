using System;

namespace Miroza.Tutorial
{
    /// <summary>
    /// Shoots when the game reports an operation done through GeneralShoot (true for the operation
    /// itself, false for its skip; either ends the step).
    /// </summary>
    public class RegisterGeneralTutorialEvent : TutorialEvent
    {
        public static Action<bool> GeneralShoot;

        public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
        {
            base.Init(manager, shootEvent);
            GeneralShoot = success => Shoot();
        }

        public override void Cancel()
        {
            GeneralShoot = null;
        }
    }
}
