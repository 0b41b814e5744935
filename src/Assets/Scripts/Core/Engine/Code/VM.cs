using System.Collections.Generic;
using UnityEngine;

namespace GameCommands
{
    /// <summary>
    /// runs the compiled scripts: holds the context of the executing events and the events waiting for a command to finish
    /// </summary>
    public class VM
    {
        private static VM instance;

        public static VM Instance
        {
            get
            {
                if (instance == null)
                    instance = new VM();
                return instance;
            }
        }

        protected List<CommandEvent> Contexts = new List<CommandEvent>();//executing events, the last one is the current context
        protected List<CommandEvent> Pending = new List<CommandEvent>();//events waiting for their current command, resumed by TimeTick

        /// <summary>
        /// true while a pending event waits on a blocking command (player input is locked meanwhile)
        /// </summary>
        public static bool PendingBlockingAction
        {
            get
            {
                foreach (var ev in Instance.Pending)
                {
                    if (ev.IsExecuting && ev.IsBlocking)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// performs one command of the list, false if the command didn't finish yet
        /// </summary>
        public static bool ExecuteCommand(CommandList list, GameCommand cmd)
        {
            return cmd.Execute();
        }

        public void PushContext(CommandEvent ev)
        {
            Contexts.Add(ev);
        }

        public void ReturnContext(CommandEvent ev)
        {
            int idx = Contexts.LastIndexOf(ev);
            if (idx < 0)
            {
                Debug.LogError("Returning context of event " + ev.Name + " which wasn't loaded!");
                return;
            }
            Contexts.RemoveAt(idx);
        }

        public void AddPending(CommandEvent ev)
        {
            if (!Pending.Contains(ev))
                Pending.Add(ev);//an event fired again while pending just continues, don't add it twice
        }

        /// <summary>
        /// $name gives the parameter of the current event passed under that name, anything else is returned as is
        /// </summary>
        public string EvaluateToString(string expr)
        {
            if (string.IsNullOrEmpty(expr) || expr[0] != '$')
                return expr;

            if (Contexts.Count == 0)
            {
                Debug.LogError("No event context to evaluate " + expr);
                return null;
            }

            var ev = Contexts[Contexts.Count - 1];
            int idx;
            if (!ev.ParamNames.TryGetValue(expr, out idx))
            {
                Debug.LogError("Unknown parameter " + expr + " in event " + ev.Name);
                return null;
            }

            if (ev.Params == null || idx >= ev.Params.Length || ev.Params[idx] == null)
                return null;

            return ev.Params[idx].ToString();
        }

        /// <summary>
        /// called every frame, continues the pending events
        /// </summary>
        public void TimeTick()
        {
            if (Pending.Count == 0)
                return;

            var events = Pending.ToArray();//events that get pending meanwhile wait for the next tick
            foreach (var ev in events)
            {
                if (!Pending.Contains(ev))
                    continue;

                if (ev.IsExecuting)//not finished by firing it again meanwhile
                {
                    PushContext(ev);
                    bool done = ev.Execute();
                    ReturnContext(ev);
                    if (!done)
                        continue;
                }

                Pending.Remove(ev);
            }
        }

        /// <summary>
        /// forgets all executing and pending events (new scene is loading)
        /// </summary>
        public void Reset()
        {
            Pending.Clear();
            Contexts.Clear();
        }
    }
}
