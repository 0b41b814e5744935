/*
 * Runs one scripted action on an NPC: speaking a line, starting or stopping dialogue, refreshing
 * responses, stopping when there is no response, updating its scene model, or setting an emotion
 * now or after a delay. Compile maps the command word to a controlType and resolves its arguments
 * into text or an emotion name. Every type except UpdateModel registers a post-compile task, so
 * that PostCompile binds the command to the NPC screen object it sits on. UpdateModel instead
 * looks up a named NPC. Execute then acts on that NPC, and Say and PCSay keep returning false
 * until the black bar no longer shows the spoken text.
 */
using System;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SetEmotion", 1)]
    [CommandCompilerData("SetDelayedEmotion", 2)]
    [CommandCompilerData("StartDialogue", 0)]
    [CommandCompilerData("StopDialogue", 0)]
    [CommandCompilerData("StopOnNoResponse", 0)]
    [CommandCompilerData("Say", 1)]
    [CommandCompilerData("PCSay", 1)]
    [CommandCompilerData("RefreshResponses")]
    [CommandCompilerData("ForcedStartDialogue", 0)]
    [CommandCompilerData("UpdateModel", 1)]
    public class CharacterControl : GameCommand
    {
        /// <summary>
        /// The action chosen in Compile. Execute switches on it, so each value needs a matching
        /// case there.
        /// </summary>
        protected enum controlType
        {
            Say,
            PCSay,
            Start,
            ForcedStart,
            Stop,
            Responses,
            UpdateModel,
            StopOnNoResponse,
            SetEmotion,
            SetDelayedEmotion,
        };
        /// <summary>
        /// Set by PostCompile from the owning screen object, or for UpdateModel by Compile from the
        /// named object. While it is null, Execute does nothing for any type.
        /// </summary>
        public NPC Character = null;

        protected controlType type = controlType.Say;
        
        /// <summary>
        /// Delay passed to SetDelayedEmotion. If the third word does not parse, TryParse leaves it
        /// at 0.
        /// </summary>
        protected float Timer = 0f;

        /// <summary>
        /// Text shown by Say and PCSay. It is also compared with Blackbar.VisibleText to tell when
        /// the speech has ended.
        /// </summary>
        protected string Message;

        /// <summary>
        /// Text id for Say and PCSay, or the emotion name for the emotion commands. It stays null
        /// for quoted inline text.
        /// </summary>
        protected string MessageID;

        /// <summary>
        /// Set once Say or PCSay has started. Later Execute calls then poll the black bar instead
        /// of speaking again.
        /// </summary>
        protected bool Speaking = false;

        public override bool IsBlocking
        {
            get
            {
                return false;
            }
        }

        public override void Compile(Compiler cc, string[] words)
        {
            switch (words[0])
            {
                case "Say":
                    type = controlType.Say;
                    break;
                case "PCSay":
                    type = controlType.PCSay;
                    break;
                case "StartDialogue":
                    type = controlType.Start;
                    break;
                case "ForcedStartDialogue":
                    type = controlType.ForcedStart;
                    break;
                case "StopDialogue":
                    type = controlType.Stop;
                    break;
                case "RefreshResponses":
                    type = controlType.Responses;
                    break;
                case "UpdateModel":
                    type = controlType.UpdateModel;
                    break;
                case "StopOnNoResponse":
                    type = controlType.StopOnNoResponse;
                    break;
                case "SetEmotion":
                case "SetDelayedEmotion":
                    // select one of the model's emotions
                    type = controlType.SetEmotion;
                    // An unknown emotion name is only logged, so the command still compiles and
                    // passes the name on at run time.
                    MessageID = words[1];
                    if (!AnimatedCharacter.IsValidEmotion(MessageID))
                    {
                        Debug.LogError("Invalid emotion " + MessageID);
                    }

                    // SetDelayedEmotion shares the emotion branch, then overrides the type and
                    // reads the delay, so the words {SetDelayedEmotion, name, 1.5} give Timer 1.5.
                    if (words[0] == "SetDelayedEmotion")
                    {
                        type = controlType.SetDelayedEmotion;
                        if (!float.TryParse(words[2], out Timer))
                        {
                            Debug.LogError("Can't parse time string " + words[2]);
                        }
                    }
                    break;
                default:
                    // Any unrecognised command word aborts compilation with an exception.
                    throw new Exception("Unknown command " + words[0]);
            }
            
            if (type == controlType.Say || type == controlType.PCSay)
            {
                // A leading quote marks inline text: the words {Say, "Hello, there"} become
                // TMP:"Hello, there" plus a trailing space, and removing the quotes gives
                // TMP:Hello, there with the trailing space kept.
                if (words[1][0] == '"')
                {
                    Debug.LogWarning("Temporary text in script on line " + cc.currentLineIndex);
                    Message = "TMP:";
                    for (int i = 1; i < words.Length; i++) Message += words[i] + " ";
                    Message = Message.Replace("\"", String.Empty);
                }
                else
                {
                    // Otherwise the word is a text id. Missing text is replaced by a placeholder,
                    // so the script still runs.
                    MessageID = words[1];
                    Message = TextBase.GetRawText(words[1]);
                    if (Message == null)
                    {
                        Message = "Unknown text " + words[1];
                        Debug.LogWarning(Message);
                    }
                }
            }

            // UpdateModel names its target NPC directly; every other type is bound later in
            // PostCompile.
            if (type == controlType.UpdateModel)
            {
                this.Character = cc.FindSceneObject<NPC>(words[1]);
                if (this.Character == null)
                {
                    Debug.LogError("Can't find scene NPC " + words[1]);
                }
            }
            else
            {
                cc.AddPostCompileTask(this);
            }
        }

        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            // If the owning object is not an NPC, Character stays null and Execute skips this
            // command's action.
            this.Character = scrObject as NPC;
            if (this.Character == null)
            {
                Debug.LogError("Postcompilation failed, character control not on character object " + scrObject.FullName, scrObject);
            }
        }

        public override bool Execute()
        {
            // On calls after speech has started, the command returns false while the bar still
            // shows Message. Once the text changes, it clears the flag and reports completion.
            if (Speaking)
            {
                if (Blackbar.VisibleText == this.Message)
                {
                    return false;
                }
                else
                {
                    Speaking = false;
                    return true;
                }
            }

            switch(type)
            {
                case controlType.SetDelayedEmotion:
                    if (Character != null && Character.CharactedAnimation != null)
                        Character.CharactedAnimation.SetDelayedEmotion(MessageID, Timer);
                    break;
                case controlType.SetEmotion:
                    if (Character != null && Character.CharactedAnimation != null)
                        Character.CharactedAnimation.SetEmotion(MessageID);
                    break;
                // Returns false right after starting the line, so Execute is called again and the
                // polling branch above takes over. With no Character, it falls through to return
                // true.
                case controlType.Say:
                    if (Character != null)
                    {
                        Speaking = true;
                        Character.Say(Message,MessageID);
                        return false;
                    }
                    break;
                case controlType.PCSay:
                    if (Character != null)
                    {
                        Speaking = true;
                        Character.PCSay(Message,MessageID);
                        return false;
                    }
                    break;
                case controlType.Stop:
                    if (Character != null)
                        Character.StopDialogue(true);
                    break;
                case controlType.Start:
                    if (Character != null)
                        Character.Dialogue(false);
                    break;
                case controlType.ForcedStart:
                    if (Character != null)
                        Character.Dialogue(true);
                    break;
                case controlType.Responses:
                    if (Character != null)
                        Character.RefreshResponses(null);
                    break;
                case controlType.StopOnNoResponse:
                    if (Character != null)
                        Character.StopIfNoResponse();
                    break;
                case controlType.UpdateModel:
                    if (Character != null)
                        Character.UpdateSceneModel();
                    break;
            }

            // Every non-speaking action, and any action with no Character, completes in a single
            // call.
            return true;
        }
    }
}
