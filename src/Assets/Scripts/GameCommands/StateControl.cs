/*
 * Sets or resets the state of a scene object named in a script. Compile parses an optional target
 * ID, defaulting to "self", and for SetState a state name. It then queues itself so that
 * PostCompile can resolve the ID to a ScreenObject and check that the state exists. Execute acts
 * on that resolved Target.
 */
using System;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SetState")]
    [CommandCompilerData("ResetState")]
    public class StateControl : GameCommand
    {
        public ScreenObject Target;

        public string State;
		
        public bool DoReset;
		
        protected String targetID; 
        protected int line; // the command's line: PostCompile runs after the last line

        /// <summary>
        /// Unlike Execute, this passes true to ResetState and goes through SetState rather than
        /// assigning CurrentState.
        /// </summary>
        public void TestExecute()
        {
            if(this.DoReset)
            {
                Target.ResetState(true);   
            }
            else
            {
                Target.SetState(State, true);   
            }
        }

        public override bool Execute()
        {
            if(this.DoReset)
            {
                Target.ResetState(false);   
            }
            else
            {
                // Assigns CurrentState directly instead of calling SetState as TestExecute does.
                Target.CurrentState = this.State;   
            }
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
			this.DoReset = words[0] == "ResetState";
			this.targetID = "self";
			
			// ResetState accepts zero or one argument word and SetState one or two: "SetState door
			// open" targets door, while "SetState open" targets self.
			if(this.DoReset)
			{
				if(words.Length == 2)
				{
					this.targetID = words[1];
				}
				else if(words.Length == 1)
				{
					this.targetID = "self";
				}
				else
					Debug.LogError("Wrong number of parameters for ResetState!");
			}
			else
			{
				if(words.Length == 2)
				{
					this.targetID = "self";
					this.State = words[1];
				}
				else if(words.Length == 3)
				{
					this.targetID = words[1];
					this.State = words[2];
				}
				else
					Debug.LogError("Wrong number of parameters for SetState!");
			}
			
            line = cc.currentLineIndex;
            cc.AddPostCompileTask(this);
        }
		public override void PostCompile (Compiler cc, ScreenObject scrObject, object codeContext)
		{
			// Runs after every line is compiled, so the target can be any object the compiler can
			// find by ID.
			Target = cc.FindSceneObject<ScreenObject>(this.targetID);
			if(Target == null)
			{
				Debug.LogError("Compilation failed, can't find object " + this.targetID + " on line " + line);
			}
			else if(!this.DoReset && !Target.HasState(State))
				Debug.LogWarning("WARNING, object " + this.targetID + " doesn't contain state " + State + " - line " + line);
            base.PostCompile(cc,scrObject,codeContext);
        }
    }
}
