/*
 * Text bar for subtitles and spoken lines, with a static API acting on one instance registered in
 * Start. Setting Text shows the bar and sets a display time from the text length. SetText also
 * starts a voice-over and can override that time. AddDelayedText queues lines, and Update shows
 * them one by one whenever the timer runs out or the text is empty. Once the queue is empty, the
 * text is cleared and the bar disabled. Say-style callers set IsSpeech after SetText, while
 * SetText and each dequeued line reset it to false. Update also resizes the background to the
 * screen aspect.
 */
using System.Collections.Generic;
using UnityEngine;

public class Blackbar : ScreenObject
{
    public ScreenText TextSprite;
    public Sprite BackgroundSprite;
    protected string _text;
    protected float ShowTimer;
	
    /// <summary>
    /// Read by DialogueManager.IsTalking to tell spoken lines from other text.
    /// </summary>
    public static bool IsSpeech = false;
    
    protected struct DelayedText
    {
       public string Text;
       public Color Col;
       public float ShowTimer;
       public string SpeechID;
       
       public DelayedText(string t, Color c, float time, string speech)
       {
                  Text = t;
                  Col = c;
                  ShowTimer = time;
                  SpeechID = speech;
       }
    }
    
    private Queue<DelayedText> DelayedTexts = new Queue<DelayedText>();
    
    protected static Blackbar _instance;
    
    public static bool IsActive
    {
        get
        {
            // Requires both enabled and non-empty text, so a bar enabled only for queued lines
            // reads inactive until a line shows.
            bool active = _instance != null ? _instance.IsEnabled && !string.IsNullOrEmpty(_instance._text) : false;
            return active;
        }
        private set 
        {
            if (_instance != null)
                _instance.IsEnabled = value;
        } 
    }
    
    public static void SetText(string text, Color col, float time, string voiceID)
    {
        // Any running voice-over stops before the new line starts.
        SoundManager.StopVoiceOver();
        
        // Assigning Text already sets ShowTimer from the length; a nonzero time below overrides
        // it.
        Text = text;
        _instance.TextSprite.TextColor = col;
        
        // With a voice ID and time 0, the duration becomes the length returned by PlayVoiceOver;
        // for example, a 4.2 second clip shows for 4.2 seconds.
        if (!string.IsNullOrEmpty(voiceID))
        {
            float lengt = SoundManager.PlayVoiceOver(voiceID);
            
            if (time == 0)
            {
                time = lengt;
            }
        }
        
        // A time of 0 with no voice keeps the length-based timer.
        if (time != 0)
            _instance.ShowTimer = time;
        
        // Showing a line immediately discards any queued lines.
        _instance.DelayedTexts.Clear();
        
        IsSpeech = false;
    }
    
    public static void AddDelayedText(string text, Color col, float time, string speechID)
    {
        _instance.DelayedTexts.Enqueue(new DelayedText(text, col, time, speechID));
        // Enabling the bar with empty text lets the next Update dequeue this line.
        IsActive = true;
    }
    
    public static string Text
    {
        get { return _instance != null ? _instance._text : null; }
        set
        {
            if (_instance == null) 
                return;
            
            _instance._text = value;
            
            // Empty or null text clears the label and disables the bar.
            if (string.IsNullOrEmpty(value))
            {
                _instance.UpdateText();
                IsActive = false;
            }
            else
            {
                Blackbar.IsActive = true;
                
                // Allows 0.07 seconds per character with a 3 second minimum: 20 characters gives
                // 1.4, raised to 3, and 100 characters gives 7.
                float length = value.Length * 0.07f;
                length = Mathf.Clamp(length, 3, length);
                _instance.ShowTimer = length;
                
                _instance.UpdateText();
            }
        }
    }
    
    public static string VisibleText{ get { return _instance != null ? _instance._text : null; } }
    
    public static void SkipText()
    {
        if (_instance != null)
        {
            // Clears the line now; if lines are queued, the bar stays enabled so Update shows the
            // next one.
            _instance.ShowTimer = 0f;
            _instance._text = null;
            
            if (_instance.DelayedTexts.Count == 0)
                IsActive = false;
            
            SoundManager.StopVoiceOver();
        }
    }
    
    public static void ClearTexts()
    {
        if (_instance != null)
        {
            // Assigning empty text disables the bar; the queue and voice-over are then cleared as
            // well.
            Text = string.Empty;
            _instance.DelayedTexts.Clear();
            SoundManager.StopVoiceOver();
        }
    }
    
    protected void UpdateText()
    {
        TextSprite.Text = _text;
    }
    
    protected override void Awake()
    {
        // Moves this object up one level in the hierarchy before base setup.
        transform.parent = transform.parent.parent;
        
        base.Awake();
    }
    
    protected override void Start()
    {
        base.Start();
        _instance = this;
        IsEnabled = false;
    }
    
    protected void SetScreenRatio(float ratio)
    {
        // The width follows the project screen height times the aspect ratio, and x centers it:
        // with height 768 and ratio 1.333, the width is 1024 and x is half of (ScreenWidth -
        // 1024).
        float width = TortadexProjectSettings.Instance.ScreenHeight * ratio;
        BackgroundSprite.Width = width;
        BackgroundSprite.ResetVertices(false);
        float newX = 0.5f * (TortadexProjectSettings.Instance.ScreenWidth - width);
        Vector3 pos = myTrans.position;
        pos.x = newX;
        BackgroundSprite.myTransform.position = pos;
    }
    
    protected override void Update()
    {
        base.Update();
		
        // Space forces the current line to end this frame.
        if (Input.GetKeyDown(KeyCode.Space))
        {
			ShowTimer = 0;
        }
        
        ShowTimer -= Time.deltaTime;
        // An expired timer or empty text moves on to the next queued line or hides the bar.
        if (ShowTimer < 0 || string.IsNullOrEmpty(_text))
        {
			if (DelayedTexts.Count > 0)
			{
           		DelayedText text = DelayedTexts.Dequeue();
           		// Assigning Text resets the timer by length; a nonzero queued time or voice length
           		// then overrides it.
           		Text = text.Text;
           		TextSprite.TextColor = text.Col;
				string speech = text.SpeechID;
				float time = text.ShowTimer;
				
				if (!string.IsNullOrEmpty(speech))
				{
		            float lengt = SoundManager.PlayVoiceOver(speech);
		            
		            if (time == 0)
		            {
		                time = lengt;
		            }
		        }
		        
		        if (time != 0)
		            _instance.ShowTimer = time;
		            
           		IsSpeech = false;
        	}
			else
			{
           		_text = null;
           		IsActive = false;
			}
        }
        
        if (oldScreenHeight != Screen.height || oldScreenWidth != Screen.width)
        {
            // Pixel aspect ratio, for example 1920x1080 gives about 1.78.
            float ratio = (float)Screen.width / (float)Screen.height;
            
            SetScreenRatio(ratio);
        }
    }
    
    protected float oldScreenWidth;
    protected float oldScreenHeight;
}
