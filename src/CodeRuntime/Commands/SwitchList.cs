/*
 * Runs one of several command lists, picked by evaluating a string switch, and may need several
 * Execute calls to finish that branch. Execute evaluates the switch only when no branch is in
 * progress. ExecuteCurrent then runs the chosen branch and sets alreadyActive to show whether it
 * still needs further calls, so later calls resume the same branch. The lookup helpers search
 * every branch for commands by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCommands
{
	public class SwitchList : GameCommand
	{
		public StringSwitch Switch = new StringSwitch();
		public List<CommandList> Branches = new List<CommandList>();
        public string Argument;
		public int Current = -1;
		public bool alreadyActive = false;

		public SwitchList()
		{

		}

		public override bool IsExecuting
		{
			get
			{
				return alreadyActive;
			}
		}

		public override bool IsBlocking
		{
			get
			{
				if (IsExecuting) return Branches[Current].IsBlocking;
				return false;
			}
		}

		public void AddBranch(string branchId, CommandList command)
		{
			// Each branch id maps to the index the branch is about to take, so a Switch result
			// indexes Branches directly.
			Switch.Add(branchId, Branches.Count);
			Branches.Add(command);
			command.Parent = this;
		}

		public int BranchIndex(CommandList command)
		{
			for (int a = 0; a < Branches.Count; a++)
			{
				if (Branches[a] == command) return a;
			}
			return -1;
        }

        protected bool ExecuteCurrent ()
        {
			// An out-of-range index, such as the initial -1, is logged and the command reports
			// itself finished.
			if (Current < 0 || Current >= Branches.Count)
			{
				Debug.LogWarning("Wrong current branch " + Current + " for switch list");
                Debug.Log(GetEvent().Name);
                Debug.Log(GetClass().Name);
                return true;
			}
			if (Branches[Current].Execute())
			{
				alreadyActive = false;
                return true;
			}
			alreadyActive = true;
            return false;
        }

		public override bool Execute()
		{
			// Skipping re-evaluation keeps a running branch from changing partway through, even if
			// the argument's value changes.
			if (!alreadyActive)
			{
                if (!string.IsNullOrEmpty(Argument))
                {
                    Switch.Argument = VM.Instance.EvaluateToString(Argument);
                }
				Current = Switch.Evaluate();
            }
			return ExecuteCurrent ();
		}

		public GameCommand GetCommand(Type type)
		{
			foreach (CommandList com in Branches)
			{
				GameCommand found = com.GetCommand(type);
				if (found != null) return found;
			}
			return null;
		}

        public int GetAllCommands<T> (List<T> list) where T : GameCommand
        {
            int added = 0;
			foreach (CommandList com in Branches)
			{
                // Adds up how many commands each branch appended to the shared list.
                added += com.GetAllCommands (list);
			}
            return added;
        }

		public bool ContainsCommand(Type type)
		{
			return GetCommand(type) != null;
		}

	}
}
