/*
 * Pauses a script for a parsed number of seconds by adding Time.deltaTime on each Execute call.
 */
using System.Globalization;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("WaitSeconds", 1)]
    public class WaitSeconds : GameCommand
    {
        public float TargetTime = 0;
        
        /// <summary>
        /// A value of -1 marks the wait as idle. With TargetTime 1.5 and 0.5 s frames, it reaches
        /// 0.5, 1.0 and 1.5 and finishes on the third call. It then returns to -1 so it can run
        /// again.
        /// </summary>
        public float CurrentTime = -1;

        public override bool IsExecuting
        {
            get
            {
                return CurrentTime >= 0 && CurrentTime < TargetTime;
            }
        }
        
        public override bool Execute()
        {
            if(CurrentTime < 0)
            {
                CurrentTime = 0;
            }
            CurrentTime += Time.deltaTime;
            
            if(CurrentTime >= TargetTime)
            {
                CurrentTime = -1;
                return true;
            }
            return false;
        }
        
        public override void Compile(Compiler cc, string[] words)
        {
            // Only digits and a decimal point are accepted, so signs and exponents fail; a failed
            // parse leaves TargetTime 0, and the wait ends on its first call.
            if(! float.TryParse(words[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out TargetTime))
            {
                Debug.LogError("Can't parse float number for waitseconds " + words[1]);
            }
        }
    }
}
