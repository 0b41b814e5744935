/*
 * Condition that tests whether any, or all, listed scene objects have a wanted enabled state.
 * Compile takes the mode from the command word and resolves each later word to a scene object.
 * Evaluate then scans Targets in order and returns as soon as the result is settled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCommands
{
	[CommandCompilerData("EnabledAll")]
	[CommandCompilerData("Enabled")]
	[CommandCompilerData("DisabledAll")]
	[CommandCompilerData("Disabled")]
	public class ObjectEnabledState : BoolGameCondition
	{
		public List<ScreenObject> Targets = new List<ScreenObject>();
		public bool AllObjects;
		public bool EnabledState;

		public ObjectEnabledState ()
		{

		}

		public override bool Evaluate ()
		{
			foreach (ScreenObject targ in Targets)
			{
				// A null entry returns true at once in either mode.
				if (targ == null)
				{
					Debug.LogError ("Null object in evaluator!");
					return true;
				}
				if (targ.IsEnabled == EnabledState)
				{
					if (!AllObjects) return true;
				}
				else
				{
					if (AllObjects) return false;
				}
			}
			// Reached without an early return: in all-mode every target matched, which includes an
			// empty list; in any-mode none did.
			if (AllObjects) return true;
			return false;
		}


		public override void Compile (Compiler cc, string[] words)
		{
			if (words.Length < 2) throw new Exception ("No parameters for object test");

			switch (words [0])
			{				
			case "Disabled":
				EnabledState = false;
				AllObjects = false;
				break;
			case "DisabledAll":
				EnabledState = false;
				AllObjects = true;
				break;
			case "Enabled":
				EnabledState = true;
				AllObjects = false;
				break;
			case "EnabledAll":
				EnabledState = true;
				AllObjects = true;
				break;
			default:
				Debug.LogError ("Unknown type " + words [0] + " for object state test");
				return;
			}

			for (int a = 1; a < words.Length; a++)
			{
				ScreenObject targ = cc.FindSceneObject<ScreenObject> (words [a]);
				if (targ == null)
				{
					Debug.LogError ("Couldn't find target for object control " + words [a]);
					// Targets already added before the missing name stay in the list.
					return;
				}
				Targets.Add (targ);
			}
		}

	}
}
