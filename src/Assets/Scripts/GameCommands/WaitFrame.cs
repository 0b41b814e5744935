/*
 * Delays a script by one extra call. The first Execute sets Waiting and returns false, the second
 * clears it and returns true, and IsExecuting reports Waiting in between.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("WaitFrame", 0)]
    public class WaitFrame : GameCommand
    {
        public bool Waiting;
        
        public override bool IsExecuting
        {
            get
            {
                return Waiting;
            }
        }
        
        public override bool Execute()
        {
            Waiting = !Waiting;
            return !Waiting;
        }
        
        public override void Compile(Compiler cc, string[] words)
        {
        }
    }
}
