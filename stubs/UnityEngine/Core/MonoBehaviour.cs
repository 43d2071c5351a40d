// Stand-in for UnityEngine's MonoBehaviour (plain C#): scripts with coroutines, run by Player's frame loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }
    }
}
