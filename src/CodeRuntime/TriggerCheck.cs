/*
 * Condition over named global triggers, in any-mode for "Trigger" and all-mode for "TriggerAll".
 * Compile keeps only the names the project settings accept and logs the others. Evaluate asks
 * GameMaster for each trigger and stops once the answer is known.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCommands
{
	[CommandCompilerData("Trigger")]
	[CommandCompilerData("TriggerAll")]
	class TriggerCheck : BoolGameCondition
	{
		public bool All;
		public List<string> Triggers = new List<string>();

		public TriggerCheck()
		{

		}

		public override void Compile(Compiler cc, string[] words)
		{
			if (words.Length < 2) throw new System.Exception("No parameters for trigger test");

			All = words[0] == "TriggerAll";

			for (int a = 1; a < words.Length; a++)
			{
				string trig = words[a];
				if (!TortadexProjectSettings.IsTrigger(trig))
				{
					Debug.LogError(trig + " is not valid global trigger!");
					continue;
				}
				Triggers.Add(trig);
			}
		}

		public override bool Evaluate ()
		{
			foreach (var trig in Triggers)
			{
				bool val = GameMaster.EvalTrigger(trig);
				if (All && !val) return false;
				if (!All && val) return true;
			}

			// An empty list, including one where every name was rejected, gives true in all-mode
			// and false in any-mode.
			if (All) return true;
			return false;
		}
	}
}
