/*
 * Shows or hides one or more scene sprites named on a script line, either at once or with a short
 * alpha fade. Compile resolves each name into Targets and sets Value (true shows, false hides) and
 * NoFade from the word. Execute applies this to each target, skipping the fade for areas, when
 * NoFade is set, or when the static DisableFade switch is on.
 */
using System;
using System.Collections.Generic;

namespace GameCommands
{
    [CommandCompilerData("ShowSpriteNF")]
    [CommandCompilerData("HideSprite")]
    [CommandCompilerData("ShowSprite")]
    [CommandCompilerData("HideSpriteNF")]
    public class SpriteControll : GameCommand
    {
		
        public static bool DisableFade = false;

        /// <summary>
        /// True when at least one target is clickable.
        /// </summary>
        public bool WillChangeInteraction()
        {
            foreach(Sprite s in Targets)
            {
                if(s.IsClickable)
                    return true;
            }
            return false;
        }

        public override bool Execute()
        {
			// An empty list is only logged; the loop below then does nothing.
			if(Targets == null || Targets.Count == 0)
			{
				UnityEngine.Debug.LogError("Couldn't find target for sprite control!");
			}
			foreach(Sprite s in Targets)
			{
				if(s.Hidden == !Value) //if no operation would be performed
				{
					s.Hidden = !Value;
				}
				else if(s.IsArea || DisableFade || this.NoFade)
				{
					AlphaFader fader = s.GetFader();
					fader.Stop();
					fader.CurrentAlpha = 1; // before hiding: a fader left with HideOnZero shows the sprite on this
					s.Hidden = !Value;
				}
				else
				{
					// Hidden is set right away; the fader then runs over a 0.2 length from the
					// current end value, unless alpha already sits at the target value of 1 for
					// showing or 0 for hiding.
					s.Hidden = !Value;
					AlphaFader fader = s.GetFader();
					fader.HideOnZero = true;
					if(Value)
					{
						if(fader.CurrentAlpha != 1)
						{
							fader.SetFade(0,1,0.2f);
						}
						else
						{
							s.Hidden = false;
						}
					}
					else
					{
						if(fader.CurrentAlpha != 0)
						{
							fader.SetFade(1,0,0.2f);
						}
						else
						{
							s.Hidden = true;
						}
					}
				}
			}
            return true;
        }
		
        public List<Sprite> Targets = new List<Sprite>();
        
        public bool NoFade;
        
        public bool Value;
        public override void Compile(Compiler cc, string[] words)
        {
            switch(words[0])
			{
				case "HideSprite":
					this.Value = false;
					break;
				case "ShowSprite":
					this.Value = true;
					break;
				case "HideSpriteNF":
					this.Value = false;
					this.NoFade = true;
					break;
				case "ShowSpriteNF":
					this.Value = true;
					this.NoFade = true;
					break;
			}
            
			if(words.Length < 2)
			{
				// A line with no sprite names throws instead of only logging.
				throw new Exception("Not enough parameters on line " + cc.currentLineIndex);
			}
			for(int i = 1; i < words.Length; i++)
			{
				// Names that are not found are logged and skipped, so Targets can be shorter than
				// the list of names.
				Sprite sprite = cc.FindSceneObject<Sprite>(words[i]);
            	if(sprite == null)
				{
					UnityEngine.Debug.LogError(cc.currentLineIndex + " : Couldn't find target for sprite control " + words[i]);
				}
				else
				{
					Targets.Add(sprite);	
				}
			}
        }
    }
}
