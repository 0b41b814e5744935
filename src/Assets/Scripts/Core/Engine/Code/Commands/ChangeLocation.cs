/*
 * Turns Transition and ReturnToPrevious lines into a one-step scene change through GameMaster: it
 * either loads the named scene or returns to the previous location.
 */
using UnityEngine;
using System;

namespace GameCommands
{
    [CommandCompilerData("Transition", 1)]
    [CommandCompilerData("ReturnToPrevious")]
    public class ChangeLocation : GameCommand
    {
        public enum TransitionType
        {
            Skip,
            Fade,
            ZoomFade,
        }

        public TransitionType Type;
        public string SceneName;
        public bool ReturnToPrev;

        public float FadeLength;

        public override bool Execute()
        {
            if (ReturnToPrev)
            {
                GameMaster.ReturnToPreviousLocation();
            }
            else
            {
                GameMaster.LoadScene(SceneName, true);
            }

            // Returns true right after asking for the change, without waiting for the load to
            // finish.
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            if (words[0] == "ReturnToPrevious")
            {
                this.ReturnToPrev = true;
            }
            else
            {
                // "Transition Forest" gives SceneName "Forest"; the name is not checked at compile
                // time.
                this.SceneName = words[1];
            }
        }
    }
}
