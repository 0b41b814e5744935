/*
 * Runs the script's return command: it ends the current event and passes an optional value to the
 * class that owns the event, under the event's name.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("return")]
    public class Callbacks : GameCommand
    {
        string returnValue;

        public override bool Execute()
        {
            var mine = GetEvent();
            if (mine == null)
            {
                Debug.LogError("No event on return!");
                return true;
            }

            // This flag is set before the owner check, so the event's list stops after this
            // command even when no owner exists.
            mine.BreakExecution = true;
            if (mine.Owner == null)
            {
                Debug.LogError("no owner of event!");
                return true;
            }

            mine.Owner.ReturnValue(mine.Name, returnValue);//pass it back
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            // A bare "return" passes null.
            returnValue = (words.Length > 1) ? words[1] : null;
        }
    }

}
