/*
 * Sets the header, main text or second text of a ClueBoardItem to a string looked up by text id.
 * Compile picks which of the three properties to write from the keyword, reads the text at once,
 * and registers a post-compile task. PostCompile then finds the target object by id, so the scene
 * lookup waits until every line is compiled. Execute only copies the stored string into the chosen
 * property.
 */
using System;
using UnityEngine;

namespace GameCommands
{	
    [CommandCompilerData("SetClueText")]
    [CommandCompilerData("SetClueText2")]
    [CommandCompilerData("SetClueHeader")]
    public class ClueControl : GameCommand
    {
        private enum comType
        {
            header,
            text,
            text2,
        };

        private comType type;

        public ClueBoardItem Target;
        
        public string text;

        private string targetID;
        private int line; // the command's line: PostCompile runs after the last line

        public ClueControl()
        {
        }

        public override bool Execute()
        {
            switch (type)
            {
                case comType.text:
                    Target.ClueText = text;
                    break;
                case comType.header:
                    Target.ClueHeader = text;
                    break;
                case comType.text2:
                    Target.ClueText2 = text;
                    break;
            }

            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            string id;
            switch (words[0])
            {
                case "SetClueHeader":
                    type = comType.header;
                    break;
                case "SetClueText":
                    type = comType.text;
                    break;
                case "SetClueText2":
                    type = comType.text2;
                    break;
            }
            // Two words mean the target is "self" and words[1] is the text id. With three words
            // the target comes first: SetClueText board1 clue_a gives targetID board1 and id
            // clue_a.
            targetID = "self";
            switch (words.Length)
            {
                case 2:
                    id = words[1];
                    break;
                case 3:
                    id = words[2];
                    targetID = words[1];
                    break;
                default:
                    id = null;
                    break;
            }
            // The text is resolved once here, so Execute writes a fixed string; a missing or empty
            // text only logs an error and compilation continues.
            text = TextBase.GetRawText(id);
            if (String.IsNullOrEmpty(text))
            {
                Debug.LogError("wrong text id " + id + " in clueboard control!");
            }

            line = cc.currentLineIndex;
            cc.AddPostCompileTask(this);
        }

        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            Target = cc.FindSceneObject<ClueBoardItem>(targetID);
            if (Target == null)
            {
                Debug.LogError("Compilation failed, can't find object " + targetID + " on line " + line);
            }
        }
    }
}
