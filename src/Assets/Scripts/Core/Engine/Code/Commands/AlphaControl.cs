/*
 * Turns SetAlpha, FadeAlpha and WaitFadeAlpha script lines into alpha changes on a sprite's
 * AlphaFader, and adds that component to the sprite if it lacks one. Compile sets the Fade and
 * Waiting flags from the keyword, finds the sprite, and parses the target alpha plus, for fades,
 * the duration. Execute either sets the alpha in one call or starts a fade from the current alpha.
 * WaitFadeAlpha returns false until the fader stops, and isFading tells its first run apart from
 * the later polls.
 */
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("SetAlpha", 2)]
    [CommandCompilerData("FadeAlpha", 3)]
    [CommandCompilerData("WaitFadeAlpha", 3)]
    public class AlphaControl : GameCommand
    {
        public Sprite Target;
        public AlphaFader FaderTarget;
        public bool Fade;
        public float Value;
        public float Time;

        public bool Waiting;
        protected bool isFading = false;

        public override bool Execute()
        {
            // SetAlpha makes one SetFade call with zero duration and finishes in the same run.
            if (!Fade)
            {
                FaderTarget.SetFade(0, Value, 0);
                return true;
            }
            else
            {
                if (!isFading)
                {
                    // The fade starts from the fader's current alpha, so it carries on from
                    // whatever value is showing now.
                    FaderTarget.SetFade(FaderTarget.CurrentAlpha, Value, Time);
                    if (Waiting)
                    {
                        // On its first run, WaitFadeAlpha reports itself unfinished after starting
                        // the fade; the runs after that go to the polling branch below instead of
                        // restarting it.
                        isFading = true;
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (FaderTarget.IsFading)
                        return false;
                    isFading = false; // done: the next run fades again
                    return true;
                }
            }

        }

        public override void Compile(Compiler cc, string[] words)
        {
            switch (words[0])
            {
                case "SetAlpha":
                    Fade = false;
                    Waiting = false;
                    break;
                case "FadeAlpha":
                    Fade = true;
                    Waiting = false;
                    break;
                case "WaitFadeAlpha":
                    Fade = true;
                    Waiting = true;
                    break;
            }


            // If the sprite is not found, Compile stops here, so Value and Time stay 0 and
            // FaderTarget stays null.
            Target = cc.FindSceneObject<Sprite>(words[1]);
            if (Target == null)
            {
                Debug.LogError("Couldn't find target for sprite control " + words[1]);
                return;
            }

            FaderTarget = Target.transform.GetComponent<AlphaFader>();
            if (FaderTarget == null)
                FaderTarget = Target.gameObject.AddComponent<AlphaFader>();


            // A failed parse only logs; TryParse leaves Value at 0, so "SetAlpha Door abc"
            // compiles to alpha 0.
            if (!float.TryParse(words[2], out Value))
            {
                Debug.LogError("Can't parse " + words[2] + " as float - line " + cc.currentLineIndex);
            }

            // The range check only logs, and an out-of-range value such as 1.5 is still kept.
            if (Value < 0 || Value > 1)
            {
                Debug.LogError("Wrong alpha value " + Value + " on line " + cc.currentLineIndex);
            }

            if (Fade)
            {
                // The fourth word is read only for the two fade keywords; "FadeAlpha Door 0 2"
                // gives Value 0 and Time 2.
                if (!float.TryParse(words[3], out Time))
                {
                    Debug.LogError("Can't parse " + words[3] + " as float - line " + cc.currentLineIndex);
                }
            }

        }
    }


}
