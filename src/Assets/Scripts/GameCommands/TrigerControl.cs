/*
 * Sets a named trigger when run, storing true for SetTrigger and false for ResetTrigger. The name
 * is checked against the project's triggers at compile time, and an unknown name is only logged.
 */
using UnityEngine;

namespace GameCommands
{
	[CommandCompilerData("ResetTrigger")]
    [CommandCompilerData("SetTrigger")]
	public class TrigerControl : GameCommand
	{
		public string Trigger;
		
		public bool Value;
 	
        public override bool Execute()
        {
            GameMaster.SetTrigger(Trigger, this.Value);
            return true;
        }
        public override void Compile(Compiler cc, string[] words)
        {
            Value = words[0] == "SetTrigger";
            
            Trigger = words[1];
            if(!TortadexProjectSettings.IsTrigger(Trigger))
            {
                Debug.LogError("Script contains invalid trigger " + Trigger);    
            }
        }
	}
}
