using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace GameCommands
{
    public class CodeClass
    {
        public enum ClassTypeEnum
        {
            Generic,
            State,
        }

        public CodeClass Owner;// who owns us - technically only needed for states
        public ClassTypeEnum ClassType;// state or generic?
        public string Name;// class name

        public Dictionary<string, CodeClass> States = new Dictionary<string, CodeClass>();//if there are any states, the currentstate name exists in the dictionary
        public string DefaultState;
        protected string CurrentStateID;

        public Dictionary<string, CommandEvent> Events = new Dictionary<string, CommandEvent>();

        protected string debugNameWatch;


        public delegate void QueryResponse(CodeClass sender, object value);
        protected Dictionary<string, QueryResponse> Queries = new Dictionary<string, QueryResponse>();

        public CodeClass CurrentState
        {
            get
            {
                if (CurrentStateID != null)
                    return States[CurrentStateID];
                return null;
            }
        }

        public string CurrentStateName => CurrentStateID;

        /// <summary>
        /// Returns false for an empty collection.
        /// </summary>
        public bool IsInState(ICollection<string> states)
        {
            foreach (var state in states)
                if (IsInState(state))
                    return true;
            return false;
        }

        public bool IsInState(string state)
        {
            return state == CurrentStateID;
        }

        /// <summary>
        /// Fires OnState on the named state without switching to it. Unknown names are ignored.
        /// </summary>
        public void TestState(string state)
        {
            CodeClass cc;
            if (States.TryGetValue(state, out cc))
                cc.FireEvent("OnState");
        }


        protected bool ReportDebugChange
        {
            get
            {
                // Debug logging is active only when debugNameWatch is set and equals this class's
                // Name.
                if (String.IsNullOrEmpty(debugNameWatch))
                    return false;
                return Name == debugNameWatch;
            }
        }

        /// <summary>
        /// Switches to a known state; an unknown name is logged and leaves the current state
        /// unchanged. With performOnState false the switch happens but OnState is not fired.
        /// </summary>
        public void SetState(string state, bool performOnState = true)
        {
            if (ReportDebugChange)
                Debug.Log("set state " + CurrentStateID + " to " + state + " perform " + performOnState);

            // This runs before the empty-name fallback, so a null request while no state is set
            // returns here and leaves the class stateless.
            if (CurrentStateID == state)
                return;//don't do/load anything if we're already in this state

            if (String.IsNullOrEmpty(state))
            {
                Debug.LogError("Null state for " + Name + " - using default!!!");
                state = DefaultState;
            }

            CodeClass cc;
            if (States.TryGetValue(state, out cc))
            {
                // CurrentStateID is only ever set to a key of States or to null, so the
                // CurrentState lookup cannot miss.
                CurrentStateID = state;
                if (!performOnState)
                    return;

                CurrentState.FireEvent("OnState");
            }
            else
            {
                Debug.LogError("CodeClass " + Name + " doesn't contain state \"" + state + "\"");
            }
        }

        public void AddState(string name, CodeClass state)
        {
            // Owner and ClassType are assigned before the duplicate check, so a rejected state is
            // still re-parented.
            state.ClassType = ClassTypeEnum.State;
            state.Owner = this;

            if (States.ContainsKey(name))
                throw new Exception("Warning, duplicate state " + name + " for object " + Name);

            States.Add(name, state);

            // The first state added becomes the default, replacing any DefaultState assigned
            // before it.
            if (States.Count == 1)
                DefaultState = name;//set the first state as default if none is set

        }

        public bool HasState(string name)
        {
            return States.ContainsKey(name);
        }

        public void AddEvent(string name, CommandEvent eventclass)
        {
            // The first event added under a name wins. A duplicate is logged and its Owner is left
            // unset.
            if (Events.ContainsKey(name))
            {
                Debug.LogError("Attempt to add duplicate event " + name + "  to " + Name);
                return;
            }

            Events.Add(name, eventclass);
            eventclass.Owner = this;//they need to know who their daddy is
        }

        public bool FireQuery(string eventID, string message, QueryResponse response)
        {
            return FireQuery(eventID, new[] { message }, response);
        }

        public bool FireQuery(string eventID, object[] values, QueryResponse response)
        {
            // The response is registered before dispatch and keyed by event ID, so a second query
            // on the same ID replaces the pending one. It stays registered when this returns
            // false.
            Queries[eventID] = response;//add - these will most likely override the previous queries

            CommandEvent ce;
            if (Events.TryGetValue(eventID, out ce))
            {
                ce.FireEvent(values);

                return true;
            }


            //if we cant find event there, try current state
            var cc = CurrentState;
            if (cc != null)
            {
                // Returns true whenever a current state exists, even if that state has no such
                // event.
                cc.FireEvent(eventID, values);//note: we don't do currentstate.FireQuery since we want the master class to get the response
                return true;
            }
            else
            {
                return false;
            }

        }

        public void ReturnValue(string eventID, object value)
        {
            QueryResponse response;
            if (Queries.TryGetValue(eventID, out response))
            {
                // Removed before invoking, so the callback can register a new query under the same
                // ID.
                Queries.Remove(eventID);//remove
                response(this, value);
            }
            else if (Owner != null) Owner.ReturnValue(eventID, value);// a state's event answers the query its master was asked
        }

        public void FireEvent(string eventID)
        {
            FireEvent(eventID, (object[])null);
        }

        public void FireEvent(string eventID, string message)
        {
            FireEvent(eventID, new[] { message });
        }

        /// <summary>
        /// Looks in this class's own events first, then in the current state, recursing through
        /// nested current states. Other states are never searched.
        /// </summary>
        public void FireEvent(string eventID, object[] values)
        {
            CommandEvent ce;
            if (Events.TryGetValue(eventID, out ce))
            {
                ce.FireEvent(values);
                return;
            }

            //if we cant find event there, try current state
            var cc = CurrentState;
            if (cc != null)
                cc.FireEvent(eventID, values);
        }

        public List<CommandEvent> GetAllEvents(string eventID)
        {
            var list = new List<CommandEvent>();
            GetAllEvents(eventID, list);
            return list;
        }

        /// <summary>
        /// Collects matches from this class and from every state, not just the current one, at any
        /// depth.
        /// </summary>
        protected void GetAllEvents(string eventID, List<CommandEvent> list)
        {
            CommandEvent ce;
            if (Events.TryGetValue(eventID, out ce))
            {
                list.Add(ce);
            }

            foreach (var state in States)
            {
                state.Value.GetAllEvents(eventID, list);
            }
        }

        public bool ContainsCommand(string eventID, Type commandType)
        {
            return GetCommand(eventID, commandType) != null;
        }

        /// <summary>
        /// Returns the first match, checking this class's own event before the states, in
        /// dictionary order.
        /// </summary>
        public GameCommand GetCommand(string eventID, Type commandType)
        {
            CommandEvent ce;
            if (Events.TryGetValue(eventID, out ce))
            {
                var cmd = ce.GetCommand(commandType);
                if (cmd != null)
                    return cmd;
            }

            if (States == null)
                return null;

            foreach (var state in States)
            {
                var cmd = state.Value.GetCommand(eventID, commandType);
                if (cmd != null)
                    return cmd;
            }

            return null;
        }

        public List<T> GetAllCommands<T>() where T : GameCommand
        {
            var list = new List<T>();
            GetAllCommands(list);
            return list;
        }

        public int GetAllCommands<T>(List<T> list) where T : GameCommand
        {
            int found = 0;
            foreach (var evt in Events)
            {
                found += evt.Value.GetAllCommands(list);
            }

            foreach (var state in States)
            {
                found += state.Value.GetAllCommands(list);
            }

            return found;

        }

        public CommandEvent GetCurrentEvent(string eventID)
        {
            CommandEvent cmdGet;
            if (Events.TryGetValue(eventID, out cmdGet))
                return cmdGet;

            //if not, look into the current state
            if (CurrentState != null)
                return CurrentState.GetCurrentEvent(eventID);

            return null;
        }

        public bool HasEvent(string eventID, bool mainEventOnly = false, bool currentEventOnly = false)
        {
            if (Events == null)
                return false;

            if (Events.ContainsKey(eventID))
                return true;
            // mainEventOnly takes precedence over currentEventOnly.
            if (mainEventOnly)//don't want to go any deeper? exit
                return false;

            if (currentEventOnly)
            {
                if (CurrentState == null)//no state set? back out
                    return false;

                // This recurses with the default mode, which looks one level into that state's
                // states.
                return CurrentState.HasEvent(eventID);
            }

            //go into states
            if (States == null)
                return false;
            // Only direct states are checked, not their nested states.
            foreach (var state in States)
            {
                if (state.Value.Events.ContainsKey(eventID))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// called by VM when reseting state
        /// </summary>
        public void OnStateReset()
        {
            if (States.Count > 0)
            {
                if (ReportDebugChange)
                    Debug.Log("Reseting state " + CurrentStateID);

                var statename = CurrentStateID;
                // Cleared first so the same-state early return in SetState does not skip re-firing
                // OnState. If no state was set, SetState falls back to DefaultState.
                CurrentStateID = null;
                SetState(statename, true);
            }

        }

        /// <summary>
        /// called by VM when reseting in general
        /// </summary>
        public void OnReset()
        {
            if (ReportDebugChange)
                Debug.Log("reset");

            if (States.Count > 0)
            {
                // Cleared so OnState fires again even when already in the default state.
                CurrentStateID = null;
                SetState(DefaultState, true);
            }

            // fire 'reset' event if appropriate
            if (Events.ContainsKey("OnReset"))
                FireEvent("OnReset");
        }

        /// <summary>
        /// called when we're loading a savefile
        /// </summary>
        public void OnLoadFinished(XMLNode node)
        {
            if (ReportDebugChange)
                Debug.Log("state reset");

            OnStateReset();
        }

        /// <summary>
        /// when loading an execution state we can't trust callbacks since not everything may be loaded
        /// </summary>
        public void OnLoadExecutionState(XMLNode node)
        {
            if (ReportDebugChange)
                Debug.Log("load execution state");

            var member = node.FindNode(Name, false);
            if (member == null)
            {
                Debug.LogWarning("Can't find execution state for " + Name + ", performing reset instead!");
                OnReset();
                return;
            }

            //get the execution data
            string state = member.FindValue("CurrentState");
            if (state != null)
            {
                if (ReportDebugChange)
                    Debug.Log("presetting state " + state);

                // OnState is not fired here because other objects may not have loaded yet.
                // OnLoadFinished fires it later through OnStateReset.
                SetState(state, false);//don't initialize followup state yet - we need all object to be set, just the state
            }
            else
            {
                Debug.LogWarning("State for " + Name + " not saved, using default!" + DefaultState);
                SetState(DefaultState, false);//don't initialize followup state yet - we need all object to be set, just the state
            }

            //additional states of this state
            var stateNode = member.FindNode("States", false);
            if (stateNode != null)
            {
                foreach (var cs in States)
                {
                    // Each state looks up its own node by its Name under "States". A state with no
                    // saved node gets a full OnReset.
                    cs.Value.OnLoadExecutionState(stateNode);//continue recursivly with states
                }
            }

        }

        /// <summary>
        /// save execution state
        /// </summary>
        public void SaveExecutionState(XMLNode node)
        {

            var member = new XMLNode(Name);

            //save current state as member
            if (States.Count > 0)
            {
                if (string.IsNullOrEmpty(CurrentStateID))
                {
                    Debug.LogError("Attempting to save null state for " + Name + "!");
                }

                member.AddString("CurrentState", CurrentStateID);

                //also save individual states
                var stateNode = new XMLNode("States");

                foreach (var childCC in States)
                {
                    childCC.Value.SaveExecutionState(stateNode);
                }

                if (stateNode.NodeCount > 0)
                    member.AddNode(stateNode);
            }


            // The class is written only when it produced child nodes, so classes without states
            // save nothing.
            if (member.NodeCount > 0)
                node.AddNode(member);//only add if we got something to save
        }

    }
}
