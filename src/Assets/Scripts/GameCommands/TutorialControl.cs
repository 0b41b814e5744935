/*
 * Shows tutorial messages from script lines. Compile maps the five command words onto three kinds,
 * plus a forced flag, a text key and an optional target word. Execute shows the text through
 * TutorialWindow. For StartTutorial it keeps returning false over repeated calls until the start
 * window closes, and Waiting carries that progress between calls.
 */
using UnityEngine;

namespace GameCommands
{
	[CommandCompilerData("TutorialForced")]
	[CommandCompilerData("Tutorial")]
	[CommandCompilerData("StartTutorial", 1)]
	[CommandCompilerData("DelayedTutorial")]
	[CommandCompilerData("DelayedTutorialForced")]
	public class TutorialControl : GameCommand
	{
        public override bool IsBlocking
        {
            get
            {
                return false;
            }
        }
        
        public bool Waiting = false;

		enum tutType { StartTutorial, Tutorial, DelayedTutorial }

        tutType type;
        string data;
        string target;
        bool forced;
                
        public override bool Execute()
        {
	 		switch(this.type)
            {
                // The first call opens the start window and sets Waiting. Later calls poll
                // TutorialStartWindow and finish once it is false, which also clears Waiting for
                // the next run.
                case tutType.StartTutorial:
                    if(Waiting)
                    {
                        Waiting = TutorialWindow.TutorialStartWindow;
                        return !Waiting;
                    }
                    TutorialWindow.StartTutorial(TextBase.GetText(this.data));
                    Waiting = true;
                    return false;
                case tutType.Tutorial:
                    // Forced commands show even when tutorials are turned off.
                    if(TutorialWindow.TutorialEnabled || forced)
                    {
                        TutorialWindow.Show(TextBase.GetText(this.data), this.target, false, this.forced);
                    }
                    break;
                case tutType.DelayedTutorial:
                    if(TutorialWindow.TutorialEnabled || forced)
                    {
                        // Passing true as the third argument is the only difference from the plain
                        // Tutorial case.
                        TutorialWindow.Show(TextBase.GetText(this.data), this.target, true, this.forced);
                    }
                    break;
            }
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
		{
	 		switch(words[0])
			{
				case "StartTutorial":
					this.type = tutType.StartTutorial;
                    this.data = words[1];
					break;
				case "TutorialForced":
				case "DelayedTutorial":
				case "DelayedTutorialForced":
				case "Tutorial":
					this.type = (words[0] == "DelayedTutorial" || words[0] == "DelayedTutorialForced")  ? tutType.DelayedTutorial : tutType.Tutorial;
	 				// Non-start kinds need a text key; without one, Compile returns and data stays
	 				// unset.
	 				if(words.Length < 2)
                    {
                        Debug.LogError("Tutorial command without parameters!");
                        return;
                    }

                    this.data = words[1];
                    // A target is read only when exactly three words are given; any other count
                    // leaves it unset.
                    if(words.Length == 3)
                    {
                        this.target = words[2];
                    }
                    this.forced = words[0] == "TutorialForced" || words[0] == "DelayedTutorialForced";
					break;
			}

		}
    }
    
    
}
