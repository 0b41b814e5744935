/*
 * Turns a script line with a sound or music word into a stored operation, then carries it out on
 * Execute through SoundManager, MusicManager and ScreenMaster. Compile picks a SoundType from the
 * first word and, for clip-based words, loads each later word as an AudioClip from Resources into
 * soundBatch. Execute then switches on that type. Compile must run before Execute, since the clip
 * array, music name and fade lengths are only filled there. Execute returns true in every case, so
 * the command finishes in one call.
 */
using System;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("PlaySoundBatch")]
    [CommandCompilerData("PlayLoopedSound", 1)]
    [CommandCompilerData("StopSound", 1)]
    [CommandCompilerData("ResumeMusic", 0)]
    [CommandCompilerData("PlayAmbient", 1)]
    [CommandCompilerData("StopAmbient", 0)]
    [CommandCompilerData("PauseMusic", 0)]
    [CommandCompilerData("StopMusic", 0)]
    [CommandCompilerData("PlayMusic", 1)]
    [CommandCompilerData("FadeInMusic", 2)]
    [CommandCompilerData("StopAllSounds", 0)]
    [CommandCompilerData("PlaySound", 1)]
    public class PlaySound : GameCommand
    {
        private enum SoundType
        {
			SoundBatch, Play, Looped, StopSound, Ambient, StopAmbient, MusicPause, MusicResume, MusicFadeIn, MusicStop, MusicPlay, StopAllSounds
        }
        
        /// <summary>
        /// Kept across Execute calls so a looped clip is started again only after the earlier one
        /// has stopped.
        /// </summary>
        AudioSource playedSound = null;
        
        string MusicName;
 
        AudioClip[] soundBatch; 
        
        SoundType type;
        float zeroVolumeLength;
        float fadeInLength;
        public override bool Execute()
        {
	 		switch(type)
			{
                case SoundType.Ambient: 
					SoundManager.PlayAmbient(soundBatch[0]);
					break;
				case SoundType.SoundBatch:
					SoundManager.PlaySoundBatch(soundBatch);
					break;
				case SoundType.Looped:
                    // Slots stay null when the word was "null" or the clip failed to load, so such
                    // slots are skipped here.
                    if(soundBatch[0] != null)
                    {
                        if(playedSound == null || !playedSound.isPlaying)
						    playedSound = SoundManager.PlaySoundLooped(soundBatch[0]);
                    }
					break;
				case SoundType.Play:
                    if(soundBatch[0] != null)
					    SoundManager.PlaySound(soundBatch[0]);
					break;
               case SoundType.StopAmbient:
                    SoundManager.StopAmbient();
					break;
                case SoundType.StopSound:
                    if(soundBatch[0] != null)
					    SoundManager.StopSound(soundBatch[0]);
					break;
               case SoundType.MusicPause:
                    MusicManager.Paused = true;
					break;
               case SoundType.MusicResume:
                    MusicManager.Paused = false;
					break;
               case SoundType.MusicFadeIn:
                    MusicManager.FadeIn(this.zeroVolumeLength, this.fadeInLength);
					break;
               case SoundType.MusicStop:
                    MusicManager.StopMusic();
					break;
               case SoundType.StopAllSounds:
                    SoundManager.StopAllSounds();
					break;
               case SoundType.MusicPlay:
                    // The clip is looked up again by name here; Compile only checks that it exists
                    // and stores the name.
                    AudioClip track = ScreenMaster.GetMusic(this.MusicName);
                    if(track == null)
                        Debug.LogError("Can't find music " + this.MusicName);
                    else
				        MusicManager.PlayMusic(track);
					break;
			}
            return true;
        }
        

		public override void Compile(Compiler cc, string[] words)
		{
	 		// Words that need no clips return from the switch; the ones that break go on to the
	 		// clip loading below.
	 		switch(words[0])
			{
				case "PlayLoopedSound":
					this.type = SoundType.Looped;
					break;
				case "StopSound":
					this.type = SoundType.StopSound;
					break;
				case "PlaySound":
					this.type = SoundType.Play;
					break;
				case "PlayAmbient":
					this.type = SoundType.Ambient;
					break;
				case "StopAmbient":
					this.type = SoundType.StopAmbient;
					return;
				case "PauseMusic":
					this.type = SoundType.MusicPause;
					return;
				case "ResumeMusic":
					this.type = SoundType.MusicResume;
					return;
				case "FadeInMusic":
					this.type = SoundType.MusicFadeIn;
                    // Parse failures are only logged, and the field then holds 0, as TryParse sets
                    // it on failure.
                    if(!float.TryParse(words[1], out this.zeroVolumeLength))
                        Debug.LogError("Can't parse " + words[1] + " as float - line " + cc.currentLineIndex);
                    if(!float.TryParse(words[2], out this.fadeInLength))
                        Debug.LogError("Can't parse " + words[2] + " as float - line " + cc.currentLineIndex);
					return;
				case "PlaySoundBatch":
					this.type = SoundType.SoundBatch;
					break;
				case "StopMusic":
					this.type = SoundType.MusicStop;
					return;
				case "StopAllSounds":
					this.type = SoundType.StopAllSounds;
					return;
				case "PlayMusic":
					this.type = SoundType.MusicPlay;
					MusicName = words[1];
                    AudioClip track = ScreenMaster.GetMusic(this.MusicName);
                    if(track == null)
                        Debug.LogError("Can't find music " + this.MusicName);
					return;
			}
	 		// With no clip words, a one-slot array holding null is made, so Execute's
	 		// soundBatch[0] reads null instead of throwing.
	 		if(words.Length < 2)
            {
                Debug.LogError("Not enough parameters for sound control!!!");
                this.soundBatch = new AudioClip[1];
                return;
            }
            // Slot i-1 holds word i; for example, "PlaySoundBatch a b" gives two slots, for a and
            // b.
            this.soundBatch = new AudioClip[words.Length - 1];
            for(int i = 1; i < words.Length; i ++)
            {
                string AudioPath = words[i];
                // The literal word "null" leaves its slot empty, so later clips keep their
                // positions.
                if(AudioPath != "null")
                {
                    // Bare names get a prefix: "door" loads "Sounds/Objects/door", while
                    // "Sounds/Music/x" is used as written.
                    if(!AudioPath.StartsWith("Sounds/"))
                        AudioPath = "Sounds/Objects/" + AudioPath;
                    AudioClip Desc = Resources.Load(AudioPath, typeof(AudioClip)) as AudioClip;
                    if(Desc == null)
                    {   
                        Debug.LogError("Can't find audio file " + AudioPath);
                        // A missing clip leaves its slot null, and loading goes on with the next
                        // word.
                        continue;
                    }
                    this.soundBatch[i - 1] = Desc;
                }
            }
		}
    }
}
