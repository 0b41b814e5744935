/*
 * Sets a screen object's cursor type from script. Compile parses the cursor name in words[2]
 * straight away but only stores the object id, and PostCompile resolves the target from it.
 * Execute then assigns the parsed type.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SetMouseCursor", 2)]
    public class MouseControl : GameCommand
    {
        public ScreenObject Target;
        protected string targetID;
        protected int line; // the command's line: PostCompile runs after the last line
        private MouseCursor.MouseCursorType CursorType;

        public MouseControl()
        {
        }

        public override bool Execute()
        {
            Target.CursorType = this.CursorType;
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            this.targetID = words[1];
            this.CursorType = MouseCursor.ParseCursor(words[2]);
            line = cc.currentLineIndex;
            cc.AddPostCompileTask(this);
        }

        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            // The lookup waits until PostCompile, and the line saved in Compile makes the error
            // point at this command.
            Target = cc.FindSceneObject<ScreenObject>(targetID);
            if (Target == null)
            {
                Debug.LogError("Compilation failed, can't find object " + targetID + " on line " + line);
            }
        }
    }
}
