/*
 * Sets a named screen object's cursor style or its script name id. Compile reads the object id
 * from words[1] and the value from words[2]. It finds the object at once rather than in a
 * post-compile step, and the value is only checked when Execute runs.
 */
using System;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SetCursorStyle", 2)]
    [CommandCompilerData("SetCursorText", 2)]
    public class MiscObjectControl : GameCommand
    {
        private enum commandType
        {
            CursorText,
            CursorStyle,
        }

        public ScreenObject Target;

        /// <summary>
        /// Holds words[2]: a cursor type name or a text id, depending on type.
        /// </summary>
        protected string command;

        MiscObjectControl.commandType type;

        public MiscObjectControl()
        {
        }

        public override bool Execute()
        {
            // If the target was not found at compile time, the command does nothing and still
            // returns true.
            if(this.Target == null)
            {
                return true;
            }
            switch (type)
            {
                case commandType.CursorStyle:
                    Target.CursorType = TranslateCursorType(this.command);
                    break;
                case commandType.CursorText:
                    // The text id itself is stored, not the looked-up text. An unknown id logs an
                    // error and leaves the name id unchanged.
                    if(TextBase.GetRawText(this.command) == null)
                    {
                        Debug.LogError(this.command + " is not valid text");
                    }
                    else
                    {
                        Target.ScriptSetNameID = this.command;
                    }
                    break;
            }
            return true;
        }

        protected MouseCursor.MouseCursorType TranslateCursorType(string curs)
        {
            try
            {
                // Enum.Parse matches member names case-sensitively and also accepts numeric
                // strings; anything else throws, logs an error and falls back to Normal.
                return (MouseCursor.MouseCursorType)Enum.Parse(typeof(MouseCursor.MouseCursorType), curs);
            }
            catch
            {
                Debug.LogError(curs + " is not valid mouse cursor type!");
                return MouseCursor.MouseCursorType.Normal;
            }
        }

        public override void Compile(Compiler cc, string[] words)
        {
            string id = words[1];
            this.command = words[2];
            switch (words[0])
            {
                case "SetCursorText":
                    this.type = commandType.CursorText;
                    break;
                case "SetCursorStyle":
                    this.type = commandType.CursorStyle;
                    break;
                default:
                    Debug.LogError("Wrong command type " + words[0]);
                    break;
            }

            this.Target = cc.FindSceneObject<ScreenObject>(id);
            if (Target == null)
            {
                Debug.LogError("Compilation failed, can't find object " + id + " on line " + cc.currentLineIndex);
            }
        }
    }
}
