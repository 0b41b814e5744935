/*
 * Compiles StartPuzzle or PuzzleHelp lines into a reference to a PuzzleBase scene object; Execute
 * then starts that puzzle or sets its help text, and always returns true.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("StartPuzzle", 1)]
    [CommandCompilerData("PuzzleHelp", 2)]
    public class PuzzleControl : GameCommand
    {
        enum puzzleType{start, help};
        
        puzzleType type;
		
		public PuzzleBase Target;
		
		public string helpID;
		
        public override bool Execute()
        {
            // A target not found at compile time makes the command do nothing.
            if (Target == null)
                return true;
	 		switch(this.type)
			{
				case puzzleType.start:
                	Target.StartPuzzle();
					break;
				case puzzleType.help:
					Target.SetHelpText(this.helpID);
					break;
			}
            return true;
        }
        

        public override void Compile(Compiler cc, string[] words)
        {
            switch (words[0])
            {
                case "StartPuzzle":
                     this.type = puzzleType.start;
                    break;
                case "PuzzleHelp":
                    this.type = puzzleType.help;
                    // For PuzzleHelp, words[1] names the puzzle and words[2] is the help ID.
                    helpID = words[2];
                    break;
            }
            // Both words look up the target by words[1]; a failed lookup is logged and leaves
            // Target null.
            Target = cc.FindSceneObject<PuzzleBase>(words[1]);
            if(Target == null)
            {
                Debug.LogError("Couldn't find target for puzzle control " + words[1]);
                return;
            }
        }
    }
}
