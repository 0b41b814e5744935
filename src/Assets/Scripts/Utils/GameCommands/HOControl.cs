/*
 * Lets a script quit an HOScreen. Compile records the command kind and defers binding, PostCompile
 * takes the screen object the compiler passes in as the target, and Execute calls
 * QuitHOScene(true) on it.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("LeaveHO")]
	public class HOControl : GameCommand
	{
        enum commandType
        {
            leave
        };

        HOControl.commandType type;

        public HOScreen Target;

		public HOControl()
		{
		}

		public override bool Execute()
		{
            switch (type)
            {
                case commandType.leave:
                    Target.QuitHOScene(true);
                    break;
            }
			
			return true;
		}
		
		public override void Compile(Compiler cc, string[] words)
		{
            switch (words[0])
            {
                case "LeaveHO":
                    type = commandType.leave;
                    break;
            }
            cc.AddPostCompileTask(this);
        }

        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            // The target is the scrObject handed to PostCompile, not a named object; any other
            // screen type casts to null and logs an error.
            this.Target = scrObject as HOScreen;
            if (this.Target == null)
            {
                Debug.LogError("Postcompilation failed, HO control not on HO object " + scrObject.FullName, scrObject);
            }
        }
	}
}
