/*
 * Compiles an AddResponse line into an ID and message text, then binds to the NPC that owns the
 * script once post-compilation runs. When executed, it adds that response to the NPC.
 */
using System;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("AddResponse", 2)]
    public class ResponseControl : GameCommand
    {
        public NPC Character;
		
		protected string Message;
        
		protected String ID;
		
        public override void Compile(Compiler cc, string[] words)
        {
            ID = words[1];
            
			// A quoted third word is used as temporary literal text, so "Hi" becomes TMP: Hi with
			// the quotes stripped. Any other word is treated as a text key.
			if(words[2][0] == '"')
			{
				Debug.LogWarning("Temporary text in script on line " + cc.currentLineIndex);
				Message = "TMP: " + words[2];
				Message = Message.Replace("\"", string.Empty);
			}
			else
			{
				Message = TextBase.GetRawText(words[2]);
				if(Message == null)
				{
					Message = "Unknown text " + words[2];
					Debug.LogWarning(Message);
				}
			}
			
            cc.AddPostCompileTask(this);
        }
		
		public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
		{
			// Execute relies on this cast; an owner that is not an NPC leaves Character null.
			Character = scrObject as NPC;
			if(Character == null)
				Debug.LogError("Postcompilation failed, character control not on character object " + scrObject.FullName, scrObject);
		}
        
        public override bool Execute()
        {
			Character.AddResponse(ID, Message);
            return true;
        }
    }
}
