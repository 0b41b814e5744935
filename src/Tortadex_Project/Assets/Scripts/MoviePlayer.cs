/*
 * Plays a full-screen Ogg Theora movie from the streaming assets folder through one scene object,
 * with an optional replacement audio clip and optional SRT subtitles. PlayVideo builds the file
 * URL and loads the audio clip, then runs the StartVideo coroutine on the shared instance.
 * StartVideo loads the movie, reads a matching .srt file beside it, starts movie and audio
 * together and turns off the location camera. Each frame, Update advances a movie clock, picks the
 * active subtitle and plays its voice-over, and stops the video on a key press after a half-second
 * delay or when playback ends. OnGUI draws the background, movie frame, skip hint and subtitle
 * box, with the static flags shared across all of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class FSMoviePlayer : MonoBehaviour {
    /// <summary>
    /// Start and End are seconds from the start of the movie; GetSubtitleText treats both ends as
    /// inclusive. Text is kept exactly as read from the file and is later used both as a voice-over
    /// key and as a TextBase id.
    /// </summary>
    [System.Serializable]
    public struct SubtitleInfo {
        public float Start;
        public float End;
        public string Text;

        public SubtitleInfo(float s , float e, string txt)
        {
            Start = s;
            End = e;
            Text = txt;
        }
    }

    //singleton
    protected static FSMoviePlayer _instance;

    /// <summary>
    /// Loaded from Resources only when Instance finds or creates the player; drawn full screen
    /// behind the movie when BlackBackground is set.
    /// </summary>
    protected static Texture2D Background;
    

    protected static bool _blackBackground = false;

    /// <summary>
    /// Set from allowSkip on every StartVideo call; Update checks it before skipping on a key
    /// press, and OnGUI checks it before drawing the skip hint.
    /// </summary>
    protected static bool skippable = false;

    private string skipString;

    /// <summary>
    /// Reset to 0.5 seconds when playback starts and reduced every frame; skipping and the skip
    /// hint both wait until it drops below zero, so input in the first half second is ignored.
    /// </summary>
    protected float minTimer;

    public static float AudioTrackVolume = 1.0f;
    
    /// <summary>
    /// The movie itself
    /// </summary>
    private MovieTexture myMovie;

    /// <summary>
    /// Is movie loaded
    /// </summary>
    private bool loading = false;

    /// <summary>
    /// The frame rate before the movie started
    /// </summary>
    private int oldFrameRate;

    /// <summary>
    /// Grows only on frames where the movie reports isPlaying, and the subtitle lookup uses this
    /// value as the playback time.
    /// </summary>
    private float movieTimer = 0;

    /// <summary>
    /// Works as a state machine that cycles header, time, text. Only the first text line of an
    /// entry is kept; a further non-numeric text line is seen in the header state and only logs a
    /// warning. Example: "1", "00:00:01,000 --&gt; 00:00:02,500", "Hello" yields one entry (1.0,
    /// 2.5, "Hello").
    /// </summary>
    protected List<SubtitleInfo> ParseSRT(string srtFile)
    {
        // Normalize end of lines
        srtFile = srtFile.Replace("\r\n", "\n");

        // Split file into lines
        var lines = srtFile.Split('\n');

        // Container for results
        var result = new List<SubtitleInfo>();

        // Flags and variables telling us what part of entry is expected to be parsed
        var parsingHeader = true;
        var parsingTime = false;
        var parseSubTitle = false;
        // HOPEFULLY count for lines, so we know whenever there is incorrectly order sub-title entry
        var lineIndex = 0;
        // current parsed values
        float currentStart = 0, currentEnd = 0;
        // current sub title we are parsing
        string currentSubtitle = null;

        // parses lines
        foreach (var line in lines)
        {
            // Counted before blank lines are skipped, so it matches the 1-based line number in the
            // file used in the warnings.
            lineIndex++;
            var cleanLine = line.Trim();
            if (string.IsNullOrEmpty(cleanLine))
            { continue; }

            if (parsingHeader)
            {

                // parsing header
                int n;
                if (int.TryParse(cleanLine, out n))
                {
                    // Entries are expected to be numbered 1, 2, 3 in order; a different number
                    // only warns, and the entry is still parsed.
                    if (n != result.Count + 1)
                    {
                        Debug.LogWarning("Potentially wrong header on line " + lineIndex);
                    }
                    parsingHeader = false;
                    parsingTime = true;
                }
                else
                {
                    // The line is dropped and the parser stays in the header state, so the next
                    // line is tried as a header again.
                    Debug.LogWarning("missing header on line " + lineIndex);
                }
            }
            else if (parsingTime)
            {
                // parsing time
                var timeTokens = cleanLine.Split(new string[] { "-->" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (timeTokens.Length != 2)
                {
                    // The parser stays in the time state, so the next non-empty line is tried as a
                    // time line.
                    Debug.LogWarning("malformed time on line " + lineIndex);
                }
                else
                {
                    currentStart = ParseTime(timeTokens[0]);
                    currentEnd = ParseTime(timeTokens[1]);
                    parsingTime = false;
                    parseSubTitle = true;
                }
            }
            else if (parseSubTitle)
            {
                // subtitle text
				currentSubtitle = cleanLine;
                // The entry is stored as soon as its first text line appears, and the parser then
                // expects the next header.
                result.Add(new SubtitleInfo(currentStart, currentEnd, currentSubtitle));
                parseSubTitle = false;
                parsingHeader = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Function parsing sub-title time from line in format 01:28:03,214
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private float ParseTime(string time)
    {
        // Example: "01:28:03,214" gives h=1, m=28, s=3, ms=214, so 3600 + 1680 + 3 + 0.214 =
        // 5283.214 seconds. Any format or number error logs and returns 0.
        time = time.Trim();

        var tokens = time.Split(':');
        if (tokens.Length != 3)
        {
            Debug.LogWarning("Can't parse time value " + time);
            return 0;
        }

        int h, m, s, ms;
        try
        {
            h = int.Parse(tokens[0]);
            m = int.Parse(tokens[1]);
            // Commas are turned into dots, so both "03,214" and "03.214" split into seconds and
            // milliseconds.
            tokens[2] = tokens[2].Replace(',', '.');
            var secondAndMs = tokens[2].Split('.');
            if (secondAndMs.Length != 2)
            {
                Debug.LogError("Can't parse seconds " + time);
                return 0;
            }
            s = int.Parse(secondAndMs[0]);
            ms = int.Parse(secondAndMs[1]);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Time parsing " + time +" + has failed:"+e.Message);
            return 0;
        }

        float totalTimeS = (h*3600) + (m*60) + s + (ms/1000f);
        return totalTimeS;
    }

    public static FSMoviePlayer Instance
    {
        get
        {
            // Created lazily. An existing component in the scene is reused, and a new "Movie
            // player" object is created only when none is found.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FSMoviePlayer)) as FSMoviePlayer;
                if (_instance == null)
                {
                    GameObject MovieManager = new GameObject("Movie player");
                    _instance = MovieManager.AddComponent<FSMoviePlayer>();
                }

                Background = Resources.Load("Textures/Black", typeof(Texture2D)) as Texture2D;

                if (Background == null)
                {
                    Debug.LogError("No black texture!");
                }
            }
            return _instance;
        }
    }

    public static bool BlackBackground
    {
        get { return _blackBackground; }
        set { _blackBackground = value; }
    }

    /// <summary>
    /// Play Ogg Theora video file located in streamingAssets folder
    /// </summary>
    /// <param name="path">Path to video file</param>
    public static void PlayVideo(string path, string audioPath, bool allowSkip = true)
    {
        Instance.skipString = TextBase.GetText("INGAME_VIDEO_SKIP");
        path = "file://" + Application.streamingAssetsPath + "/" + path + ".ogg";
        AudioClip clip = null;
        if (!string.IsNullOrEmpty(audioPath))
        {
            // Short names are looked up under Sounds/Animations, so "intro" loads
            // "Sounds/Animations/intro". A clip that is not found only logs, and StartVideo then
            // uses the movie's own audio track.
            if (!audioPath.StartsWith("Sounds/"))
                audioPath = "Sounds/Animations/" + audioPath;
            clip = Resources.Load(audioPath, typeof(AudioClip)) as AudioClip;
            if (clip == null)
            {
                Debug.LogError("can't find audio file " + audioPath);
            }
        }
        Instance.StartCoroutine(Instance.StartVideo(path, clip, allowSkip));
    }

    /// <summary>
    /// Stop currently running movie
    /// Warning: The movie is not stopped when this function finish
    /// </summary>
    public static void StopVideo()
    {
        // Clears myMovie at once, so IsPlaying becomes false on return.
        Instance.CloseVideoInternal();
    }

    public static bool IsPlaying{
        get{
            // Checks the field first, so asking whether a movie plays never creates the player
            // object. Loading counts as playing.
            if(_instance == null) return false;
            if(Instance.loading) return true;
            if(Instance.myMovie != null) return true;
            return false;
        }
    }

    protected void CloseVideoInternal()
    {
        if (myMovie != null)
        {
            myMovie.Stop();
            myMovie = null;
        }
        if (mySource != null)
        {
            mySource.Stop();
            mySource.clip = null;
        }
        // The location camera is turned back on even if no movie was open.
        SceneCamera.Instance.LocationCamera.enabled = true;
    }

    protected IEnumerator StartVideo(string path, AudioClip audio, bool allowSkip)
    {
        skippable = allowSkip;

        // Set before the first yield, so Update and IsPlaying treat the player as busy while the
        // file downloads.
        loading = true;

        //wait for file loaded
        WWW file = new WWW(path);
        yield return file;
        
        if (!string.IsNullOrEmpty(file.error))
        {
            Debug.LogError("Error while loading video file: " + file.error);
            // Every failure path clears loading, so Update runs again and nothing is drawn because
            // myMovie stays null.
            loading = false;
            yield break;
        }


        myMovie = file.movie;
        //error!
        if (myMovie == null)
        {
            Debug.LogError("Can't find video file " + path);
            loading = false;
            yield break;
        }

        //do it now
        while (!myMovie.isReadyToPlay) yield return new WaitForEndOfFrame();
        
        currentSubtitles = null;
        var subtitles = Path.ChangeExtension(path, "srt");
        if (subtitles.StartsWith("file://"))
        {
            subtitles = subtitles.Substring(7);
        }
        if (File.Exists(subtitles))
        {
            currentSubtitles = ParseSRT(File.ReadAllText(subtitles));
        }else{
            Debug.Log("No subtitle file "+subtitles+" found");
        }

        if (audio != null)
        {
            mySource.clip = audio;
        }else{
            mySource.clip = myMovie.audioClip;
        }
        // Example: AudioTrackVolume 0.5 and SoundManager.Volume 0.8 give a source volume of 0.4.
        mySource.volume = AudioTrackVolume * SoundManager.Volume;

        loading = false;

        myMovie.Play();
        mySource.Play();
        SceneCamera.Instance.LocationCamera.enabled = false;

        // Both timers are reset for each new video, so subtitle times and the skip delay count
        // from this moment.
        minTimer = 0.5f;
        movieTimer = 0f;

        subTitleText = null;
    }

    public List<SubtitleInfo> currentSubtitles;

    private string GetSubtitleText(float time)
    {
        // Scans in file order and returns the first entry whose range holds the time, so where
        // entries overlap the earlier one wins. Between entries it returns null.
        foreach(var v in currentSubtitles){
            if(time <v.Start || time>v.End) continue;
            return v.Text;
        }
        return null;
    }

    private string subTitleText = null;
    private string subtitleID;

    private AudioSource mySource;

    private GUIStyle subtitleStyle;

    void Awake()
    {
        // Reuses an AudioSource already on the object or adds one. playOnAwake is off, so sound
        // starts only when StartVideo calls Play.
        mySource = GetComponent<AudioSource>();
        if(mySource == null){
            mySource=gameObject.AddComponent<AudioSource>();
        }
        mySource.playOnAwake = false;

        subtitleStyle = new GUIStyle();
        subtitleStyle.fontSize = 32;
        subtitleStyle.alignment = TextAnchor.LowerCenter;
        subtitleStyle.normal.textColor = Color.white;
        subtitleStyle.font = GameMaster.Instance.DefaultFont;
        subtitleStyle.wordWrap = true;
    }

    void Update()
    {
        //do nothing while the movie is loading
        if (loading) return;

        // Keeps counting down even with no movie open, and is reset by StartVideo before the next
        // playback.
        minTimer -=Time.deltaTime;

        //myMovie has been loaded
        if (myMovie!=null)
        {
            if (myMovie.isPlaying) {
                movieTimer += Time.deltaTime;
                if(currentSubtitles != null && ShowSubtitles)
                {
                    string newSubtitle = GetSubtitleText(movieTimer);
                    // subtitleID holds the last key seen, so the voice-over and text lookup run
                    // only when the active subtitle changes. Two back-to-back entries with the
                    // same text therefore play the voice-over only once.
                    if(newSubtitle!=subtitleID){
                        subtitleID = newSubtitle;
                        if(!string.IsNullOrEmpty(newSubtitle)){
                            SoundManager.PlayVoiceOver(newSubtitle);
                            subTitleText = TextBase.GetText(newSubtitle);
                        }else{
                            subTitleText = null;
                        }
                    }
                }
            }

            //stop movie, if the screen is touched
            if (Input.anyKeyDown && minTimer<0f && skippable)
            {
                // StopVideo sets myMovie to null, so the end-of-movie check below skips this
                // frame.
                StopVideo();
            }
        }

        //movie has finished playing
        if (myMovie!=null && (!myMovie.isPlaying))
        {
            // Runs for any stopped movie, including one that reached its end. After this myMovie
            // is null, so it runs once per video.
            StopVideo();
        }
    }

    /// <summary>
    /// Gates both the lookup in Update and the drawing in OnGUI. An auto-property starts as false,
    /// so subtitles stay hidden until it is set.
    /// </summary>
    public static bool ShowSubtitles
    {
        get;
        set;
    }

    public static bool ShowSkipText{
        get;
        set;
    }

    /// <summary>
    /// Draw movie player
    /// </summary>
    void OnGUI()
    {
        //draw black background
        if (BlackBackground)
        {
            // Drawn before the movie, so with ScaleToFit the bars around the scaled frame show
            // black.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background, ScaleMode.StretchToFill);
        }

        //if the movie has been loaded, draw it
        if (myMovie!=null)
        {
            // The rectangle starts one pixel off-screen and is one pixel larger than the screen.
            GUI.DrawTexture(new Rect(-1, -1, Screen.width + 1, Screen.height + 1), myMovie, ScaleMode.ScaleToFit);

            if (minTimer < 0f && skippable && ShowSkipText) {
                var align = GUI.skin.label.alignment;
                GUI.skin.label.alignment = TextAnchor.UpperRight;
                // Drawn in a 200 by 40 box at the top-right corner, using subtitleStyle.
                GUI.Label(new Rect(Screen.width - 200, 0, 200, 40), skipString, subtitleStyle);
                GUI.skin.label.alignment = align;
            }

            if(!string.IsNullOrEmpty(subTitleText) && ShowSubtitles){
                // An 80-pixel strip along the bottom of the screen; FlexibleSpace pushes the box
                // to the bottom of that strip.
                GUILayout.BeginArea(new Rect(0, Screen.height - 80, Screen.width, 80));
                GUILayout.FlexibleSpace();
                GUILayout.BeginVertical(GUI.skin.box, GUILayout.ExpandHeight(false));
                GUILayout.Label(subTitleText, subtitleStyle);

                GUILayout.EndVertical();
                GUILayout.EndArea();
            }
        }
    }

}
