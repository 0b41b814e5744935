/*
 * String switch keyed on the target script's current state name. Evaluate fills Argument before
 * the base lookup, falling back to "default" when the target or its script is missing. Add splits
 * a space-separated label so several states share one result, and PostCompile checks every key
 * against the target's states.
 */
using System;
using UnityEngine;

namespace GameCommands
{
	public class StateSwitch : StringSwitch
	{
		public ScreenObject Target;

		public string TargetName;

		public StateSwitch()
		{

		}

		public override int Evaluate()
		{
			Argument = "default";
			if (Target != null && Target.CustomScript != null)
			{
				Argument = Target.CustomScript.CurrentStateName;
			}
			return base.Evaluate();
		}

		public override void Add(string str, int rval)
		{
			string[] vals = str.Split(' ');
			foreach (string s in vals)
			{
				// A double space in "Open  Closed" yields an empty piece, which is skipped here.
				if (string.IsNullOrEmpty(s)) continue;
				base.Add(s, rval);
			}
		}


		public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
		{
			if (Target == null)
			{
				throw new Exception("Post comp failed, null target for switch, target name " + TargetName);
			}

			if (Target.CustomScript == null) throw new Exception("Post comp failed, null target for switch, target name " + TargetName + " has no custom script");

			CodeClass tc = Target.CustomScript;
			foreach (var pair in Values)
			{
				if (!tc.HasState(pair.Key))
				{
					if (pair.Key != "default") Debug.LogError("StateSwitch, target " + TargetName + " doesn't contain state " + pair.Key);
				}
			}
		}
	}
}
