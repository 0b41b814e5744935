/*
 * Shows text in the black bar, either at once or delayed and with or without its text id, writes a
 * message to the Unity log, or clears the black bar. Compile sets mode flags from the command word
 * and fills Message, MessageID or RandomMessages from the words that follow. Execute checks the
 * flags in a fixed order: clear, then waiting on a shown message, then log, then black bar.
 * Anything else, the Message command, falls through to a plain ShowBlackBar with no id.
 */
using System;
using UnityEngine;

namespace GameCommands
{
	/// <summary>
	/// Command class for gui events like messages
	/// </summary>
    [CommandCompilerData("Blackbar")]
    [CommandCompilerData("Log", 1)]
    [CommandCompilerData("BlackbarNoDLG")]
    [CommandCompilerData("DelayedBlackbar")]
    [CommandCompilerData("ClearBlackbar", 0)]
    [CommandCompilerData("Message", 1)]
    public class GuiMessages : GameCommand
    {
        /// <summary>
        /// A message string. Can be freeform or an id to a text database.
        /// </summary>
        public string Message;
        public string MessageID;
        /// <summary>
        /// Filled only when more than one id follows the command. Execute picks one of them on each
        /// call, and it stays null for a single id or inline text.
        /// </summary>
        public string[] RandomMessages;
        /// <summary>
        /// Created at the end of Compile; when invoked, it sets messageFinished.
        /// </summary>
        protected HudMessage.MessageCallback MyCallback;
        /// <summary>
        /// Together with messageFinished, this drives the waiting branch in Execute.
        /// </summary>
        protected bool messageShown = false;
        protected bool messageFinished = false;
        protected bool blackBar = false;
        protected bool log = false;
        protected bool delayed = false;
        protected bool clear = false;

        /// <summary>
        /// True only for BlackbarNoDLG, which passes null as the id instead of MessageID.
        /// </summary>
        protected bool noDLG = false;

		/// <summary>
		/// Executes the event by either showing the message or if already shown, waiting for
		/// the finish of the message.
		/// </summary>
		public override bool Execute()
		{
            // Checked first, because ClearBlackbar compiles with no other flag or message set.
            if (clear)
            {
                Blackbar.ClearTexts();
                return true;
            }
			// While a message is shown, each call returns false until the callback has fired. Both
			// flags are then reset so the command can run again later.
			if (messageShown)
			{
                //Messages are bound to closecallback to see when message is finished, when that is done,
                //we can gune the block.
				if (messageFinished)
				{
					messageFinished = false;
					messageShown = false;
					return true;
				}
				return false;
			}

			if(log)
			{
				Debug.Log(Message);
				return true;
			}
            if (blackBar)
            {
                // If there are no random messages, the single message 
                // is used.
                if (RandomMessages != null)
                {
                    // The int overload of Random.Range excludes its upper bound, so the index runs
                    // from 0 to Length-1. The chosen id is resolved with GetText at execution, not
                    // at compile time.
                    string randomID = RandomMessages[UnityEngine.Random.Range(0, RandomMessages.Length)];
                    string msg = TextBase.GetText(randomID);
                    if (delayed)
                        GameMaster.ShowDelayedBlackBar(msg, randomID);
                    else
                        GameMaster.ShowBlackBar(msg, randomID);
                }
                else
                {
                    if (delayed)
                    {
                        if (noDLG)
                            GameMaster.ShowDelayedBlackBar(Message, null);
                        else
                            GameMaster.ShowDelayedBlackBar(Message, MessageID);
                    }
                    else
                    {
                        if (noDLG)
                            GameMaster.ShowBlackBar(Message, null);
                        else
                            GameMaster.ShowBlackBar(Message, MessageID);
                    }
                }
                return true;
            }

            // Reached for the Message command: it shows Message with no id.
            GameMaster.ShowBlackBar(Message, null);
            return true;
		}
		
        /// <summary>
        /// Compiles the given command and values in to it
        /// </summary>
        public override void Compile(Compiler cc, string[] words)
        {
            if (words[0] == "ClearBlackbar")
            {
                clear = true;
                return;
            }
            // Every flag comes from the command word alone; DelayedBlackbar, for example, sets
            // blackBar and delayed and leaves noDLG and log false.
            blackBar = (words[0] == "Blackbar" || words[0] == "DelayedBlackbar" || words[0] == "BlackbarNoDLG");
            noDLG = (words[0] == "BlackbarNoDLG");
            delayed = (words[0] == "DelayedBlackbar");
            log = words[0] == "Log";
            // With no argument, Message stays null and the callback is never created.
            if (words.Length < 2)
            {
                Debug.LogWarning("No black bar message on " + cc.currentLineIndex);
                return;
            }
            // Quoted inline text gets the TMP: prefix and loses its quotes. Only the black bar
            // variants warn about it.
            if (words[1][0] == '"')
            {
                Message = "TMP:";
                for (int i = 1; i < words.Length; i++) Message += words[i] + " ";
                Message = Message.Replace("\"", String.Empty);
                if (blackBar)
                    Debug.LogWarning("Temporary text in script on line " + cc.currentLineIndex + ":" + Message);
            }
            else if (words.Length == 2)
            {
                // A single id is resolved at compile time, with a placeholder if the text is
                // missing.
                MessageID = words[1];
                Message = TextBase.GetRawText(words[1]);
                if (Message == null)
                {
                    Message = "Unknown text " + words[1];
                    Debug.LogWarning(Message);
                }
            }
            else
            {
                //Support for a list of id's
                RandomMessages = new string[words.Length - 1];
                // Each id is checked at compile time, but a missing one is only warned about and
                // still kept, so "Blackbar a b c" stores three ids.
                for (int i = 0; i < RandomMessages.Length; i++)
                {
                    string tmpText = TextBase.GetRawText(words[i + 1]);
                    if (tmpText == null)
                    {
                        Debug.LogWarning("Unknown text " + words[i + 1]);
                    }
                    RandomMessages[i] = words[i + 1];
                }
            }

            // Only sets messageFinished, which the waiting branch of Execute reads.
            MyCallback = delegate(int mes, HudMessage.MessageType rval)
            {
                messageFinished = true;
            };
        }
	}
}
