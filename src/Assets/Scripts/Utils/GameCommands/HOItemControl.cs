/*
 * Moves an HOItem into the inventory from script. As with LeaveHO, the item is not named in the
 * line: PostCompile binds Target to the scrObject the compiler passes, and Execute calls
 * TakeToInventory on it.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("TakeToInventory", 0)]
	public class HOItemControl : GameCommand
	{
        enum commandType
        {
            TakeToInventory
        };

        HOItemControl.commandType type;

        public HOItem Target;

		public HOItemControl()
		{
		}

		public override bool Execute()
		{
            switch (type)
            {
                case commandType.TakeToInventory:
                    Target.TakeToInventory();
                    break;
            }
			
			return true;
		}
		
		public override void Compile(Compiler cc, string[] words)
		{
            switch (words[0])
            {
                case "TakeToInventory":
                    type = commandType.TakeToInventory;
                    break;
            }
            cc.AddPostCompileTask(this);
        }

        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            // A scrObject that is not an HOItem casts to null here, and the error names that
            // object.
            this.Target = scrObject as HOItem;
            if (this.Target == null)
            {
                Debug.LogError("Postcompilation failed, HO control not on HO object " + scrObject.FullName, scrObject);
            }
        }
	}
}
