// Stand-in for the Unity engine, written for this project: the internal coroutine scheduler driven by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { NextFrame, EndOfFrame }

        private static List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running = new List<Coroutine>(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            running.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (c.owner == (object)owner) c.done = true;
            }
            running.RemoveAll(c => c.done);
        }

        private static bool OwnerRuns(Coroutine c)
        {
            return c.owner.IsAlive && c.owner.gameObject != null && c.owner.gameObject.activeInHierarchy;
        }

        // After Update: everything except WaitForEndOfFrame.
        internal static void RunAfterUpdate()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (!OwnerRuns(c)) { c.done = true; continue; }
                bool ready = false;
                switch (c.wait)
                {
                    case Wait.NextFrame: ready = Time.frameCount > c.yieldFrame; break;
                }
                if (ready) Resume(c);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.wait != Wait.EndOfFrame) continue;
                if (!OwnerRuns(c)) { c.done = true; continue; }
                Resume(c);
            }
            running.RemoveAll(c => c.done);
        }

        private static void Resume(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogExceptionInternal(e, c.owner);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (y == null)
            {
                c.wait = Wait.NextFrame;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.wait = Wait.EndOfFrame;
            }
            else
            {
                // WaitForSeconds, a yielded Coroutine or any other value waits just one frame
                // here. Unity waits for the time or for the other coroutine, and this stub has no
                // WaitForFixedUpdate step.
                c.wait = Wait.NextFrame;
            }
        }
    }
}
