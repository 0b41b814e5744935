/*
 * A platform condition compiled from the word Mobile is true when running as an Android or iPhone
 * player.
 */
using UnityEngine;
namespace GameCommands
{
    [CommandCompilerData("Mobile")]
    class MiscCondition : BoolGameCondition
    {
        enum miscType { Mobile }
        miscType type;
        public override bool Evaluate()
        {
            switch(type)
            {
                case miscType.Mobile:
                    return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
                default:
                    Debug.LogError("Unknown misc condition type " + type.ToString());
                    break;
            }
            return false;
        }
        
        public override void Compile(Compiler cc, string[] words)
        {
            // An unrecognised word leaves type at its default, which is Mobile, the enum's only
            // value.
            switch(words[0])
            {
                case "Mobile":
                    type = miscType.Mobile;
                    break;
            }
        }
    }
}
