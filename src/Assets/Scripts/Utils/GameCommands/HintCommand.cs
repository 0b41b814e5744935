/*
 * Reports a hint action to the HintManager singleton when executed. Hint sends the action id,
 * ResetHint sends it with the reset flag set, and NoHint sets HintBlock so Execute reports
 * nothing. The two-argument constructor builds a command directly in code without going through
 * Compile.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("Hint", 1)]
    [CommandCompilerData("NoHint", 0)]
    [CommandCompilerData("ResetHint", 1)]
    public class HintCommand : GameCommand
    { 
        public string HintActionID;
        public string RequiredItem;
        public bool HintBlock = false;

        public bool HintReset = false;

        public HintCommand() 
        {
        }

        public HintCommand(string action, string item = null)
        {
            HintActionID = action;
            RequiredItem = item;
        }

        public override bool Execute()
        {
            if (!HintBlock)
            {
                // NoHint never sets HintActionID, so its block also keeps a null id from being
                // reported.
                Hints.HintManager.Instance.ReportAction(HintActionID, HintReset);
            }
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            switch (words[0])
            {
                case "Hint":
                    HintActionID = words[1];
                    break;
                case "ResetHint":
                    this.HintActionID = words[1];
                    this.HintReset = true;
                    break;
                case "NoHint":
                    this.HintBlock = true;
                    break;
                default:
                    Debug.LogWarning("Compiling wrong version of hint?!");
                    break;
            }
        }
    }
}
