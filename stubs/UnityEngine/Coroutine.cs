// Stand-in for the Unity engine, written for this project: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutines.Wait wait;
        internal int yieldFrame;
        internal float resumeTime;
        internal Coroutine child;
        internal object poll;
        internal Coroutine parent;   // a coroutine waiting for this one

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
