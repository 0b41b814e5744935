/*
 * Compiles a dialogue condition in one of two forms: one reports whether any dialogue responses
 * are currently available, and the other asks the owning NPC about a list of responses. Only the
 * response-list form registers for post-compilation. That step resolves the NPC from the script's
 * screen object, which must happen before Evaluate is called.
 */
namespace GameCommands
{
    [CommandCompilerData("ResponsesActive", 0)]
    [CommandCompilerData("ResponsesUsed")]
    class DialogueCondition : BoolGameCondition
    {
        bool respActive = false;
        public string[] RequiredResponses;
        NPC Character;
        
        public override bool Evaluate()
        {
            // The ResponsesActive form never touches Character, so it works without a post-compile
            // step.
            if(respActive)
                return DialogueManager.ResponseCount != 0;
            return Character.ResponsesUsed(RequiredResponses);
        }
        public override void Compile(Compiler cc, string[] words)
        {           
            if(words[0] == "ResponsesActive")
            {
                respActive = true;
            }
            else//ResponsesUsed..
            {
                // Every word after the command name becomes a required response, so "ResponsesUsed
                // a b" gives {"a", "b"}.
                RequiredResponses = new string[words.Length-1];
                for(int i = 1; i < words.Length; ++i)
                {
                    RequiredResponses[i-1] = words[i];
                }
                cc.AddPostCompileTask(this);
            }
        }
        
        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            // When the object is not an NPC, the error is logged and Character is left null.
            Character =  scrObject as NPC;
            if(Character == null)
                UnityEngine.Debug.LogError("Postcompilation failed, character control not on character object " + scrObject.FullName, scrObject);
        }
    }
}
