/*
 * Handles use of the wrong item. Compile fetches the WRONGITEM text once, and Execute shows it in
 * the black bar and plays the item release sound.
 */
namespace GameCommands
{
    [CommandCompilerData("WrongItem")]
    public class WrongItemUse : GameCommand
    {
        string message;
        
        public override bool Execute()
        {
            GameMaster.ShowBlackBar(message, null);
            SoundManager.PlaySound(GameMaster.Instance.ItemReleaseSound);
            return true;
        }
        
        public override void Compile(Compiler cc, string[] words)
        {
            message = TextBase.GetText("WRONGITEM");
        }
    }
}
