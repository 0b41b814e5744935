/*
 * Controls the animation of one scene object named in a script line. Compile looks for a Unity
 * Animation first, then an AnimatedSprite, then a StreamedSprite, and keeps only the first match.
 * It also maps the keyword to a control type and a wait flag, and for an Animation target it takes
 * the clip name and checks it. Execute plays, rewinds, poses at the end or stops whichever target
 * was found. For WaitAnimation, isWaiting switches later runs from issuing the action to polling
 * until playback ends.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("StopAnimation")]
    [CommandCompilerData("WaitAnimation")]
    [CommandCompilerData("SetAnimationEnd")]
    [CommandCompilerData("SetAnimationStart")]
    [CommandCompilerData("Animation")]
    public class AnimationControl : GameCommand
    {
        /// <summary>
        /// SetStart and SetEnd pose the target at its first or last point instead of playing it.
        /// </summary>
        public enum AnimationControlType
        {
            Play,
            SetStart,
            SetEnd,
            Stop,
        }

        public Animation Target;
        public AnimatedSprite SpriteTarget;
        public StreamedSprite StreamedTarget;
        public bool WaitForEnd;


        public string animationID;

        public bool isWaiting;
        public AnimationControlType controlType;

        public override bool Execute()
        {
            // Reached only after a WaitAnimation run has already started playback. Because Compile
            // keeps only the first match, at most one of the three targets is set, so the order of
            // checks here picks the same target as below.
            if (isWaiting)
            {
                if (SpriteTarget != null)
                {
                    if (SpriteTarget.Playing)
                        return false;
                    isWaiting = false;
                    return true;
                }
                else if (StreamedTarget != null)
                {
                    if (StreamedTarget.Playing)
                        return false;
                    isWaiting = false;
                    return true;
                }
                else
                {
                    // For a Unity Animation the wait is per clip, so it lasts only while
                    // animationID is playing.
                    if (Target.IsPlaying(animationID))
                        return false;
                    isWaiting = false;
                    return true;
                }
            }



            // Exactly one target branch acts, chosen by which target Compile found.
            if (StreamedTarget != null)
            {
                switch (controlType)
                {
                    case AnimationControlType.Play:
                        StreamedTarget.Play();
                        break;
                    case AnimationControlType.SetEnd:
                        StreamedTarget.SetEnd();
                        break;
                    case AnimationControlType.SetStart:
                        StreamedTarget.Rewind();
                        break;
                    case AnimationControlType.Stop:
                        StreamedTarget.Stop();
                        break;
                }
            }
            else if (SpriteTarget != null)
            {
                switch (controlType)
                {
                    case AnimationControlType.Play:
                        SpriteTarget.Play();
                        break;
                    case AnimationControlType.SetEnd:
                        SpriteTarget.SetEnd();
                        break;
                    case AnimationControlType.SetStart:
                        SpriteTarget.Rewind();
                        break;
                    case AnimationControlType.Stop:
                        SpriteTarget.Stop();
                        break;
                }
            }
            else
            {

                switch (controlType)
                {
                    case AnimationControlType.Play:
                        Target.Play(animationID);
                        break;
                    case AnimationControlType.SetEnd:
                    case AnimationControlType.SetStart:
                        // A pose is applied by enabling the clip at full weight, setting its
                        // normalized time to 0 for start or 1 for end, sampling once, and then
                        // disabling it again. This way the clip does not keep running after the
                        // single Sample.
                        var clip = Target[animationID];
                        if (clip == null)
                        {
                            Debug.LogError("can't find animation " + animationID + " in " + Target.name, Target);
                            // A missing clip is only logged; because only WaitAnimation waits, the
                            // command still completes.
                            break;
                        }
                        clip.enabled = true;
                        clip.weight = 1;
                        clip.normalizedTime = (controlType == AnimationControlType.SetStart) ? 0 : 1;
                        Target.Sample();
                        clip.enabled = false;
                        break;
                    case AnimationControlType.Stop:
                        Target.Stop();
                        break;
                }
            }

            // Only WaitAnimation sets WaitForEnd. The action has already been issued, so the next
            // run enters the polling branch instead of playing again.
            if (WaitForEnd)
            {
                isWaiting = true;
                return false;
            }
            else
            {
                return true;
            }
        }

        public override void Compile(Compiler cc, string[] words)
        {
            // Reset first, so an unrecognised keyword gives a non-waiting command whose
            // controlType keeps its default, Play.
            WaitForEnd = false;
            switch (words[0])
            {
                case "WaitAnimation":
                    WaitForEnd = true;
                    controlType = AnimationControlType.Play;
                    break;
                case "Animation":
                    WaitForEnd = false;
                    controlType = AnimationControlType.Play;
                    break;
                case "SetAnimationEnd":
                    WaitForEnd = false;
                    controlType = AnimationControlType.SetEnd;
                    break;
                case "SetAnimationStart":
                    WaitForEnd = false;
                    controlType = AnimationControlType.SetStart;
                    break;
                case "StopAnimation":
                    WaitForEnd = false;
                    controlType = AnimationControlType.Stop;
                    break;
            }

            // The same name is tried against each target type in turn, and the search stops at the
            // first hit.
            Target = cc.FindSceneObject<Animation>(words[1]);
            if (Target == null)
            {
                SpriteTarget = cc.FindSceneObject<AnimatedSprite>(words[1]);
                if (SpriteTarget == null)
                {
                    StreamedTarget = cc.FindSceneObject<StreamedSprite>(words[1]);
                    if (StreamedTarget == null)
                    {
                        Debug.LogError("Couldn't find target for animation control " + words[1]);
                        return;
                    }
                }
            }

            // Sprite targets and Stop need no clip name, because Stop on an Animation calls
            // Target.Stop() with no argument.
            if (SpriteTarget != null || StreamedTarget != null || controlType == AnimationControlType.Stop)
                return;//no more checks we're done


            // A clip-based Animation command needs exactly three words, as in "Animation Door
            // Open", which gives animationID "Open".
            if (words.Length != 3)
            {
                Debug.LogError("Animation control " + words[1] + " doesn't have correct number of parameters");
                return;
            }
            animationID = words[2];
            // A missing clip is only logged, and animationID is still kept for Execute.
            if (Target.GetClip(animationID) == null)
            {
                Debug.LogError("Couldn't find animation " + words[2] + " in animation control " + words[1]);
            }
        }
    }
}
