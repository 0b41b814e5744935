/*
 * Ends the demo or the full game through static GameMaster calls. Which one is picked from the
 * keyword at compile time; neither command takes arguments or a target.
 */
namespace GameCommands
{
    [CommandCompilerData("FinishDemo", 0)]
    [CommandCompilerData("FinishGame", 0)]
    public class GameFlowControl : GameCommand
    {
        private enum ctype { FinishGame, FinishDemo }

        private ctype type;

        public override void Compile(Compiler cc, string[] words)
        {
            switch (words[0])
            {
                case "FinishGame":
                    type = ctype.FinishGame;
                    break;
                case "FinishDemo":
                    type = ctype.FinishDemo;
                    break;
            }
        }

        /// <summary>
        /// A keyword outside the Compile switch leaves type at its default, FinishGame, the enum's
        /// first member.
        /// </summary>
        public override bool Execute()
        {
            switch (type)
            {
                case ctype.FinishDemo:
                    GameMaster.FinishDemo();
                    break;
                case ctype.FinishGame:
                    GameMaster.FinishGame();
                    break;
            }
            return true;
        }
    }
}
