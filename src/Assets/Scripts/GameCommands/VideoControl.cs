/*
 * Plays full-screen videos through FSMoviePlayer and manages its audio track volume, with a shared
 * stack for saving and restoring that volume. Compile stores the operation and the file names or
 * volume. On its first call, Execute starts playback and returns false. Later calls keep returning
 * false while FSMoviePlayer reports playing and return true once it stops, so the command needs
 * repeated calls until the video ends. Volume operations finish in one call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("PlayVideo", 2)]
    [CommandCompilerData("PlaySkippableVideo", 2)]
    [CommandCompilerData("SetVideoVolume", 1)]
    [CommandCompilerData("PushVideoVolume", 0)]
    [CommandCompilerData("PopVideoVolume", 0)]
    public class VideoControl : GameCommand
    {
        enum VideoControlEnum
        {
            Play, PlaySkippable, SetVolume, PushVolume, PopVolume
        }
        
        /// <summary>
        /// Static, so pushes and pops pair up across all VideoControl commands; each PopVideoVolume
        /// needs an earlier PushVideoVolume, since Stack.Pop throws when the stack is empty.
        /// </summary>
        public static Stack<float> VolumeControl = new Stack<float>();
        
        VideoControlEnum commandType;
        
        public string VideoFile, AudioFile;
        public float Volume;
        
        /// <summary>
        /// Reports the player's state rather than this command's, so any running video counts.
        /// </summary>
        public override bool IsExecuting
        {
            get
            {
                return FSMoviePlayer.IsPlaying;
            }
        }
        
        bool playing = false; //make sure executed just once
        public override bool Execute()
        {
            // On the first call the operation starts; the Play branches return false to wait, and
            // the volume branches finish at once.
            if(!playing)
            {
                switch(this.commandType)
                {
                    case VideoControlEnum.Play:
                        FSMoviePlayer.BlackBackground = true;
                        FSMoviePlayer.PlayVideo(VideoFile, AudioFile, false);
                        playing = true;
                        return false;
                    case VideoControlEnum.PlaySkippable:
                        FSMoviePlayer.BlackBackground = true;
                        FSMoviePlayer.PlayVideo(VideoFile, AudioFile, true);
                        FSMoviePlayer.ShowSkipText = true;
                        playing = true;
                        return false;
                    case VideoControlEnum.PopVolume:
                        FSMoviePlayer.AudioTrackVolume = VolumeControl.Pop();
                        return true;
                    case VideoControlEnum.PushVolume:
                        VolumeControl.Push(FSMoviePlayer.AudioTrackVolume);
                        return true;
                    case VideoControlEnum.SetVolume:
                        Debug.Log("setting audio " + this.Volume);
                        FSMoviePlayer.AudioTrackVolume = this.Volume;
                        return true;   
                }
            }
            // Later calls come here because playing is true, and they wait until the player stops;
            // then the black background is cleared and playing is reset so the command can run
            // again.
            if(FSMoviePlayer.IsPlaying)
            {
                return false;
            }
            FSMoviePlayer.BlackBackground = false;
            playing = false;
            return true;
        }

 
        public override void Compile(Compiler cc, string[] words)
        {
 			switch(words[0])
            {
                case "PlayVideo":
                    this.commandType = VideoControlEnum.Play;
                    this.VideoFile = words[1];
                    this.AudioFile = words[2];
                    break;
                case "PlaySkippableVideo":
                    this.commandType = VideoControlEnum.PlaySkippable;
                    this.VideoFile = words[1];
                    this.AudioFile = words[2];
                    break;
                case "SetVideoVolume":
                    this.commandType = VideoControlEnum.SetVolume;
                    // TryParse leaves 0 on failure, and 0 passes the range check below, so a bad
                    // number sets the volume to 0 after a single log.
                    if(!float.TryParse(words[1], out this.Volume))
                        Debug.LogError("Can't parse " + words[1] + " as float - line " + cc.currentLineIndex);
					// The accepted range is 0 to 1; values outside it are logged but still stored.
					if(this.Volume < 0 || this.Volume > 1)
						Debug.LogError("Wrong alpha value " + this.Volume + " on line " + cc.currentLineIndex);
                    break;
                case "PushVideoVolume":
                    this.commandType = VideoControlEnum.PushVolume;
                    break;
                case "PopVideoVolume":
                    this.commandType = VideoControlEnum.PopVolume;
                    break;
            }
            // The literal word "null" becomes a real null; for example, "PlayVideo intro null"
            // passes null as the audio file to PlayVideo.
            if(this.AudioFile == "null")
                this.AudioFile = null;
        }
    }
}
