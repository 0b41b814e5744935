// Stand-in for the Unity engine, written for this project: the internal coroutine scheduler driven by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Child, Poll }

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
                    case Wait.Seconds: ready = Time.frameCount > c.yieldFrame && Time.time >= c.resumeTime; break;
                    case Wait.Child: ready = c.child == null || c.child.done; break;
                    case Wait.Poll: ready = IsDone(c.poll); break;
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

        // Contract with the media part: WWW (and anything else yielded) with a bool `isDone` is waited on until true.
        private static bool IsDone(object o)
        {
            PropertyInfo p = o.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(o, null);
            FieldInfo f = o.GetType().GetField("isDone", BindingFlags.Instance | BindingFlags.Public);
            if (f != null && f.FieldType == typeof(bool)) return (bool)f.GetValue(o);
            return true;
        }

        private static bool HasIsDone(object o)
        {
            PropertyInfo p = o.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.PropertyType == typeof(bool)) return true;
            FieldInfo f = o.GetType().GetField("isDone", BindingFlags.Instance | BindingFlags.Public);
            return f != null && f.FieldType == typeof(bool);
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
                Finish(c);
                return;
            }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            c.child = null;
            c.poll = null;
            if (y == null)
            {
                c.wait = Wait.NextFrame;
            }
            else if (y is WaitForSeconds)
            {
                c.wait = Wait.Seconds;
                c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.wait = Wait.EndOfFrame;
            }
            else if (y is Coroutine)
            {
                WaitFor(c, (Coroutine)y);
            }
            else if (y is IEnumerator)
            {
                // a nested routine: run it as a coroutine of the same owner and wait for it
                Coroutine child = new Coroutine();
                child.owner = c.owner;
                child.routine = (IEnumerator)y;
                running.Add(child);
                c.wait = Wait.Child;
                c.child = child;
                child.parent = c;
                Resume(child);
            }
            else if (HasIsDone(y))
            {
                c.wait = Wait.Poll;
                c.poll = y;
            }
            else
            {
                c.wait = Wait.NextFrame;
            }
        }

        private static void WaitFor(Coroutine c, Coroutine child)
        {
            c.wait = Wait.Child;
            c.child = child;
            if (child.done) return;        // resumes in the next pass
            child.parent = c;
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            Coroutine p = c.parent;
            c.parent = null;
            // the waiting coroutine goes on at once, as in Unity
            if (p != null && !p.done && p.wait == Wait.Child && p.child == c && OwnerRuns(p)) Resume(p);
        }
    }
}
