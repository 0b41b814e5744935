/*
 * Turns SceneCamera and ResetSceneCamera lines into a one-step command that either attaches the
 * scene camera to a CameraAni found in the scene or detaches it from its animation.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SceneCamera", 1)]
    [CommandCompilerData("ResetSceneCamera", 0)]
    public class CameraControl : GameCommand
    {
                public CameraAni Target;

        public bool Reset;

        /// <summary>
        /// Always finishes in one call; it does not wait for any camera animation to play.
        /// </summary>
        public override bool Execute()
        {
            if (Reset)
                SceneCamera.Instance.DetachFromAni();
            else
                SceneCamera.Instance.AttachToAnimation(Target);
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            // ResetSceneCamera takes no further words, so no lookup is done for it.
            if (words[0] == "ResetSceneCamera")
            {
                Reset = true;
            }
            else
            {
                Target = cc.FindSceneObject<CameraAni>(words[1]);
                if (Target == null)
                {
                    Debug.LogError("Couldn't find target for animation control " + words[1]);
                    return;
                }
            }
        }
    }
}
