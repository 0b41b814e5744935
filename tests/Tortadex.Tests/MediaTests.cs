// Sound, music and video: script commands run by a location's script on clicks, the screen's
// music on load, SoundManager/MusicManager/FSMoviePlayer keeping time in the stand-in's AudioSource and
// MovieTexture. Data/Media: Sounds/Objects Door 0.5 s, Bell 0.25 s, Hum and Wind 1 s; Sounds/Music Theme,
// Other 2 s; Sounds/Animations/Clip_audio 1.5 s; Sounds/Voiceover/SUB_One 0.3 s;
// StreamingAssets/Clip.ogg (1 s of Vorbis) and Clip.srt (SUB_One 0.1-0.5 s, SUB_Two 0.6-0.9 s).
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Builders;

public class MediaTests
{
    static readonly string[] Objects = { "Door", "Lamp", "Bell", "Box" };

    // A location with Door, Lamp, Bell and Box whose OnClick runs the commands given in that order ('|'
    // between commands); the screen holds the music clips its scene referenced (Music Theme, MusicList
    // Other). Waits out the 0.5 s input block.
    static void Play(params string[] onClick)
    {
        // A fresh game on the Media data, so no sound, music or log carries over from another
        // test.
        Game.Reset(Game.Data("Media"));
        string script = "";
        for (int i = 0; i < onClick.Length; i++)
            script += "Object " + Objects[i] + "\n\tOnClick\n" + string.Concat(onClick[i].Split('|').Select(c => "\t\t" + c + "\n"));
        Game.Location("Loc", script, s =>
        {
            s.Music = Clip("Music/Theme");
            s.MusicList = new[] { Clip("Music/Other") };
            for (int i = 0; i < Objects.Length; i++)
                AddSpriteObject<ScreenObject>(Objects[i], s.transform, 100 + 300 * i, 700, 200, 300, true);
        });
        // 0.6 s passes the 0.5 s input block, so the first Game.Click in a test is not swallowed.
        Game.Seconds(0.6f);
    }

    /// <summary>
    /// A missing path makes Resources.Load return null, and the screen then holds no clip.
    /// </summary>
    static AudioClip Clip(string path) { return Resources.Load("Sounds/" + path, typeof(AudioClip)) as AudioClip; }

    // SoundManager's sources in the order its Awake adds them: 8 channels, ambient, voice-over.
    static AudioSource[] Sfx { get { return GameObject.Find("SoundManager").GetComponents<AudioSource>(); } }
    static AudioSource Music { get { return GameObject.Find("MusicManager").GetComponent<AudioSource>(); } }
    /// <summary>
    /// Index 8 follows the 8 channels. Index 9, the voice-over, is asserted in
    /// VoiceOverSourceAndFadeInMusicAsFirstCallsCreateTheirManagers.
    /// </summary>
    static AudioSource Ambient { get { return Sfx[8]; } }

    // "name" of what each playing channel plays, "name~" when looping.
    static string Channels()
    {
        // Only the 8 channels are listed, so ambient and voice-over never show up here. Channel
        // order decides the string, e.g. "Door Hum~".
        return string.Join(" ", Sfx.Take(8).Where(s => s.isPlaying).Select(s => s.clip.name + (s.loop ? "~" : "")));
    }

    static string Playing(AudioSource s) { return s.isPlaying ? s.clip.name : "-"; }

    [Fact]
    public void ScreenMusicAndScriptSoundsPlayAtTheSettingsVolumes()
    {
        Play("PlaySound Door|PlayLoopedSound Hum|PlayAmbient Wind|PlayMusic Other");
        Assert.Equal("Theme", Playing(Music)); // the screen's Music, played on load
        // 0.6 × 0.7 = 0.42. The fade in StopPauseResumeFadeBatchAndMissingSounds ends at the same
        // value.
        Assert.Equal(0.6f * 0.7f, Music.volume, 3); // GameSettings' default music volume, scaled
        Game.Click("Door");
        Assert.Equal("Door Hum~", Channels());
        Assert.Equal("Wind", Playing(Ambient));
        Assert.Equal("Other", Playing(Music));
        // 1.5 s is well past Door's 0.5 s.
        Game.Seconds(1.5f); // the door sound has ended; loops go on
        Assert.Equal("Hum~", Channels());
        Assert.Equal("Wind", Playing(Ambient));
        Assert.Equal("Other", Playing(Music));
        Game.Click("Door"); // the command's loop still plays: not started twice
        Assert.Equal("Door Hum~", Channels());
    }

    [Fact]
    public void StopPauseResumeFadeBatchAndMissingSounds()
    {
        Play("PlayLoopedSound Hum|PlayAmbient Wind|PlaySound Door",
             "StopSound Hum|StopAmbient|PauseMusic|FadeInMusic 0.5 1",
             "PlaySoundBatch Door Bell|PlaySound Missing|PlayMusic Nothing|Log \"rang\"",
             "StopAllSounds");
        Assert.True(Game.Logged("Can't find audio file Sounds/Objects/Missing"));
        Assert.True(Game.Logged("Can't find music Nothing"));
        Game.Click("Door");
        Game.Click("Lamp");
        Assert.Equal("Door", Channels());
        Assert.Equal("-", Playing(Ambient));
        Assert.Equal("-", Playing(Music));
        Game.Seconds(0.4f); // still paused for the fade's first 0.5 s
        Assert.Equal("-", Playing(Music));
        // 0.8 s after the click, 0.3 s into the 1 s fade.
        Game.Seconds(0.4f); // resumed, fading in
        Assert.Equal("Theme", Playing(Music));
        Assert.InRange(Music.volume, 0.01f, 0.3f);
        Game.Seconds(1f);
        // 1.8 s after the click the fade is over, and the volume is back at 0.6 × 0.7.
        Assert.Equal(0.42f, Music.volume, 3);

        Game.Click("Bell"); // the batch plays its clips one after another on one channel
        Assert.True(Game.Logged("TMP:rang"));
        Assert.Equal("Door", Channels());
        // Door lasts 0.5 s, so at 0.55 s the batch has moved on to Bell (0.25 s). Both have ended
        // by 0.85 s.
        Game.Seconds(0.55f);
        Assert.Equal("Bell", Channels());
        Game.Seconds(0.3f);
        Assert.Equal("", Channels());

        Game.Click("Door");
        Game.Click("Bell");
        // Door's click restarts Hum and plays Door. Bell's batch starts with a second Door.
        Assert.Equal("Hum~ Door Door", Channels());
        Game.Click("Box");
        Assert.Equal("", Channels());
        Assert.Equal("-", Playing(Ambient));
        Game.Seconds(0.6f); // the batch is dropped too
        Assert.Equal("", Channels());
    }

    [Fact]
    public void SceneChangeStopsLoopsKeepsAmbientAndPlaysTheNewScreensMusic()
    {
        Play("PlayLoopedSound Hum|PlayAmbient Wind|Transition Loc2");
        // Loc2 is registered after Play, and that is enough: the Transition looks it up only when
        // Door is clicked.
        Engine.RegisterLevel("Loc2", Levels.Location("Loc2", null, s => s.Music = Clip("Music/Other")));
        Game.Click("Door");
        Assert.Equal("Hum~", Channels());
        Game.Seconds(2f);
        Assert.Equal("Loc2", Application.loadedLevelName);
        Assert.Equal("", Channels());
        Assert.Equal("Wind", Playing(Ambient)); // a location keeps the ambient sound
        Assert.Equal("Other", Playing(Music));
    }

    [Fact]
    public void VoiceOverSourceAndFadeInMusicAsFirstCallsCreateTheirManagers()
    {
        Game.Reset(Game.Data("Media"));
        // This is the first touch of SoundManager in this test. The voice-over is its tenth
        // source.
        AudioSource voice = SoundManager.VoiceOverSource;
        Assert.Same(Sfx[9], voice);
        MusicManager.FadeIn(0.5f, 1f);
        Assert.NotNull(Music);
    }

    // FSMoviePlayer's subtitle text of the moment.
    static string Subtitle()
    {
        // Read by reflection, so renaming the private field breaks this helper and not the build.
        return typeof(FSMoviePlayer).GetField("subTitleText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(FSMoviePlayer.Instance) as string;
    }

    static AudioSource VideoAudio { get { return FSMoviePlayer.Instance.GetComponent<AudioSource>(); } }

    [Fact]
    public void PlayVideoWaitsForTheMovieWithItsAudioAndSubtitles()
    {
        Play("SetVideoVolume 0.5|PlayVideo Clip Clip_audio|Log \"after video\"");
        // Set after Play and before the click, because the volume is taken when the video starts:
        // 0.5 × 0.5 = 0.25.
        GameSettings.SoundsVolume = 0.5f;
        Game.Click("Door"); // the movie starts as the click ends
        Assert.True(FSMoviePlayer.IsPlaying && FSMoviePlayer.BlackBackground);
        Assert.Equal("Clip_audio", Playing(VideoAudio));
        Assert.Equal(0.25f, VideoAudio.volume, 3); // the video volume times the sounds volume
        Assert.False(SceneCamera.Instance.LocationCamera.enabled);
        // 0.25 s lies inside SUB_One's 0.1-0.5 s.
        Game.Seconds(0.25f);
        Assert.Equal("First line.", Subtitle());
        Assert.Equal("SUB_One", Playing(SoundManager.VoiceOverSource));
        // 0.65 s lies inside SUB_Two's 0.6-0.9 s.
        Game.Seconds(0.4f);
        Assert.Equal("Second line.", Subtitle());
        Assert.Equal("-", Playing(SoundManager.VoiceOverSource)); // SUB_Two has no voice-over
        Game.Key(KeyCode.Space); // not skippable
        Assert.True(FSMoviePlayer.IsPlaying);
        Assert.False(Game.Logged("TMP:after video"));
        Game.Seconds(0.4f); // the 1 s movie has ended
        Assert.False(FSMoviePlayer.IsPlaying);
        Assert.True(Game.Logged("TMP:after video"));
        Assert.False(FSMoviePlayer.BlackBackground);
        Assert.Equal("-", Playing(VideoAudio));
        Assert.True(SceneCamera.Instance.LocationCamera.enabled);
    }

    [Fact]
    public void SkipVolumeStackOwnAudioTrackAndMissingFiles()
    {
        Play("PlaySkippableVideo Clip null|Log \"skipped\"",
             "SetVideoVolume 0.3|PushVideoVolume|SetVideoVolume 0.8|PopVideoVolume|PlayVideo Clip Nope|Log \"own audio\"",
             "PlayVideo Missing null|Log \"went on\"");
        Game.Click("Door");
        Assert.Equal("Clip", Playing(VideoAudio)); // "null": the movie's own sound track
        Assert.Equal(1f, VideoAudio.volume, 3);
        Game.Key(KeyCode.Space); // too early: the first 0.5 s can't be skipped
        Assert.True(FSMoviePlayer.IsPlaying);
        Game.Seconds(0.5f);
        Game.Key(KeyCode.Space);
        Assert.False(FSMoviePlayer.IsPlaying);
        Assert.True(Game.Logged("TMP:skipped"));

        GameSettings.Subtitles = false;
        Game.Click("Lamp");
        // The audio file is missing, yet the video still plays, falling back to the movie's own
        // track.
        Assert.True(Game.Logged("can't find audio file Sounds/Animations/Nope"));
        Assert.Equal("Clip", Playing(VideoAudio));
        // Push saves 0.3, the 0.8 set in between is dropped, and Pop brings back 0.3.
        Assert.Equal(0.3f, VideoAudio.volume, 3); // the pushed volume popped back
        Game.Seconds(0.25f); // subtitles off: neither text nor voice-over
        Assert.Null(Subtitle());
        Assert.Equal("-", Playing(SoundManager.VoiceOverSource));
        // 0.25 + 0.85 = 1.1 s, past the 1 s movie.
        Game.Seconds(0.85f);
        Assert.True(Game.Logged("TMP:own audio"));

        Game.Click("Bell");
        Game.Frames(1); // the yielded WWW resumes the video's coroutine on the next frame
        Assert.True(Game.Logged("Error while loading video file"));
        Assert.False(FSMoviePlayer.IsPlaying);
        Assert.True(Game.Logged("TMP:went on"));

        // Without the clear, the "skipped" line from the first run would make the next assert
        // fail.
        Game.Log.Clear(); // the same event again plays the video again
        Game.Click("Door");
        Assert.True(FSMoviePlayer.IsPlaying);
        Assert.False(Game.Logged("TMP:skipped"));
    }
}
