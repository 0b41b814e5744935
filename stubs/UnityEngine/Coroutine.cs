// Stand-in for the Unity engine, written for this project: Coroutine, YieldInstruction, WaitForEndOfFrame.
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

        internal Coroutine() { }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
