namespace Miroza.Tutorial
{
    /// <summary>
    /// What a tutorial step does while it runs: Init when the step starts, Cancel when it ends.
    /// </summary>
    public abstract class TutorialAction
    {
        protected abstract void Init();

        protected abstract void Cancel();

        internal void Start()
        {
            Init();
        }

        internal void Stop()
        {
            Cancel();
        }
    }
}
