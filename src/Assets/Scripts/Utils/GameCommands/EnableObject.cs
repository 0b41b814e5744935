using UnityEngine;
using GameCommands;

namespace GameCommands
{
    /// <summary>
    /// Command for disabling or enabling objects
    /// </summary>
    [CommandCompilerData("DisableNoFade", 1)]
    [CommandCompilerData("Disable", 1)]
    [CommandCompilerData("EnableNoFade", 1)]
    [CommandCompilerData("Enable", 1)]
    public class EnableObject : GameCommand
    {
        public bool noFade;

        /// <summary>
        /// The object that will be affected
        /// </summary>
        public ScreenObject Target;

        /// <summary>
        /// Should we disable disable (enable)
        /// </summary>
        public bool Value;

        #region Compilation
        public static bool DisableFade = false;

        /// <summary>
        /// Executes the event by changing the target's enables state to the target value
        /// </summary>
        public override bool Execute()
        {
            if (DisableFade || noFade)
                Target.IsEnabled = Value;
            else if (Value)
                Target.FadeIn(0f, 0f);
            else
                Target.FadeOut(true);
            return true;
        }

        /// <summary>
        /// Compiles the given command and values in to it
        /// </summary>
        public override void Compile(Compiler cc, string[] words)
        {
            Value = words[0] == "Enable" || words[0] == "EnableNoFade";
            noFade = words[0] == "DisableNoFade" || words[0] == "EnableNoFade";
            Target = cc.FindSceneObject<ScreenObject>(words[1]);
            if (Target == null)
            {
                Debug.LogError("Couldn't find target for object control " + words[1]);
            }
        }
        #endregion
    }
}
