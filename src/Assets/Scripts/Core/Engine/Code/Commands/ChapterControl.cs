/*
 * Turns a SetChapter line into a GameMaster.SetChapter call that takes a chapter ID and an
 * optional message ID.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SetChapter")]
    public class ChapterControl : GameCommand
    {
        string ChapterID;
        string MessageID;

        public override void Compile(Compiler cc, string[] words)
        {
            // Accepts "SetChapter ch" or "SetChapter ch msg"; any other word count logs an error
            // and leaves both IDs null.
            if (words.Length < 2 || words.Length > 3)
            {
                Debug.LogError("Wrong param count for SetChapter command on line " + cc.currentLineIndex);
                return;
            }


            this.ChapterID = words[1];
            // An invalid chapter is only logged, and the ID is still used at run time.
            if (!TortadexProjectSettings.IsValidChapter(ChapterID))
            {
                Debug.LogError("Wrong chapter for SetChapter command " + ChapterID + " on line " + cc.currentLineIndex);
            }

            if (words.Length == 3)
            {
                // MessageID stays null when the third word is absent.
                this.MessageID = words[2];
            }
        }

        public override bool Execute()
        {
            GameMaster.SetChapter(ChapterID, MessageID);
            return true;
        }
    }
}
