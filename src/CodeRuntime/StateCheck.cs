/*
 * Condition that asks a scene object's script whether it is in the listed states. Compile takes
 * the object name from the second word and copies every later word into RequiredStates. Evaluate
 * logs and returns false when the target, its script or the state list is missing.
 */
using UnityEngine;

namespace GameCommands
{
	[CommandCompilerData("StateCheck")]
	public class StateCheck : BoolGameCondition
	{
		public ScreenObject Target;
		public string[] RequiredStates;

		public StateCheck()
		{

		}

		public override bool Evaluate()
		{
			if (Target == null)
			{
				Debug.LogError("Cannot check condition of null target!");
				return false;
			}
			if (Target.CustomScript == null)
			{
				Debug.LogError("Cannot check condition of target without script!");
				return false;
			}
			if (RequiredStates == null || RequiredStates.Length == 0)
			{
				Debug.LogError("Cannot check condition of target without set states!");
				return false;
			}
			return Target.CustomScript.IsInState(RequiredStates);
		}

		public override void Compile(Compiler cc, string[] words)
		{
			if (words.Length < 3)
				throw new System.Exception("State check requires at least 2 parameters!");
			Target = cc.FindSceneObject<ScreenObject>(words[1]);
			if (Target == null)
			{
				Debug.LogError(cc.currentLineIndex + " - Couldn't find target for object control " + words[1]);
				return;
			}

			// For "StateCheck Door Open Locked", Target comes from "Door" and RequiredStates
			// becomes {"Open", "Locked"}, each index shifted down by two.
			RequiredStates = new string[words.Length - 2];
			for (int st = 2; st < words.Length; st++)
			{
				RequiredStates[st - 2] = words[st];
			}
		}

	}
}
