/*
 * Shows task messages in a single HUD text box. The static ShowNewTask, FinishTask and Show format
 * text and pass it to the instance's ShowText. A four-state machine, advanced in Update, fades the
 * box in over hudFadeTime, keeps it visible for the message time, then shows the next queued
 * message or fades out and disables itself. A left click cuts the fade-in or the current message
 * short. Messages that arrive while one is showing are queued unless forced, and forced messages
 * replace the current one at once. Alpha applies the fade to the background, the text color and
 * every inline color tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class TasksHUD : ScreenObject 
{
    public AudioClip NewTaskSound;

    /// <summary>
    /// Assigned in Awake, so the last instance to wake wins. Static calls made before that log an
    /// error and do nothing.
    /// </summary>
    protected static TasksHUD _instance = null;
    /// <summary>
    /// Holds messages that arrive while another is showing. FinishedText takes one at a time, in
    /// arrival order.
    /// </summary>
    protected Queue<TaskMessage> BufferedStrings = new Queue<TaskMessage>();

    protected struct TaskMessage
    {
        public string Text;
        public float Time;
        public AudioClip Sound;

        public TaskMessage(string t, float time, AudioClip sound)
        {
            Text = t;
            Time = time;
            Sound = sound;
        }
    }

	protected float hudFadeTime = 0.5f;
	/// <summary>
	/// Display time to use once the fade-in ends. It is kept apart because timer counts down the
	/// fade during FadingIn.
	/// </summary>
	protected float messageTimer = 5;
	protected float _alpha = 1;

    public static bool IsActive
    {
        get
        {
            return _instance != null ? _instance.IsEnabled : false;
        }
    }

    private enum TaskState
    {
        Invisible = 0,
        FadingIn,
        Visible,
        FadingOut,
    }

    /// <summary>
    /// timer counts down every Update. During FadingIn and FadingOut it is the fade time left, and
    /// during Visible it is the display time left.
    /// </summary>
    private TaskState state = TaskState.Invisible;
    protected float timer = 0;
    protected ScreenText TextObject;
    /// <summary>
    /// The authored background alpha, captured in Awake. Alpha scales it instead of overwriting it,
    /// so an authored 0.6 at Alpha 0.5 gives 0.3.
    /// </summary>
    protected float BackgroundAlpha;

    
    public static void ShowNewTask(GameTask task)
    {
        if (_instance == null)
        {
            Debug.LogError("Not yet initialized!");
            return;
        }

        string text = "<color=#ffff00ff>" + TextBase.GetText("TASK_New") + "</color>\n";
        text += task.Description;

        _instance.ShowText(text, 6, _instance.NewTaskSound);
    }

    public static void FinishTask(GameTask task)
    {
        if (_instance == null)
        {
            Debug.LogError("Not yet initialized!");
            return;
        }
        
        _instance.ShowText("<i><color=#ffff00ff>" + TextBase.GetText("TASK_Completed") + "</color></i>", 6, null);
    }

    public static void Show()
    {
        if(_instance == null)
        {
            Debug.LogError("Not yet initialized!");
            return;
        }

        string text = GameMaster.GetCurrentTasks();
        if(string.IsNullOrEmpty(text))
        {
            text = TextBase.GetText("TASK_NoTasks");
        }

        // Forced with a 99-second time, so the task list replaces whatever is showing and stays
        // until clicked or timed out.
        _instance.ShowText(text, 99, null, true);
    }

    protected void ShowText(string text, float time, AudioClip sound, bool forceshow= false)
    {
        IsEnabled = true;

        switch(state)
        {
            // From hidden or mid-fade-out, the new text restarts the fade-in, and the next Update
            // recomputes alpha from 0.
            case TaskState.Invisible:
            case TaskState.FadingOut:
                timer = hudFadeTime;
                messageTimer = time;
                state = TaskState.FadingIn;
                Text = text;
                if(sound != null) 
                {
                    SoundManager.PlaySound(sound);
                }
                break;

            case TaskState.FadingIn:
            case TaskState.Visible:
                if(forceshow)
                {
                    Text = text;
                    Alpha = 1;
                    timer = time;
                    state = TaskState.Visible;
                    SoundManager.PlaySound(sound);
                }
                else
                {
                    // The same text already on screen only has its time refreshed; a duplicate is
                    // not queued.
                    if(text == Text)
                    {
                        if(state == TaskState.FadingIn) messageTimer = time; // timer is the fade's until then
                        else timer = time;
                        return;
                    }

                    // Make sure the timer for the old information isn't too long
                    if(timer > 5)
                    {
                        // For example, a 99-second task list is cut to 5 seconds, so the queued
                        // message appears within 5 seconds.
                        timer = 5;
                    }

                    BufferedStrings.Enqueue(new TaskMessage(text, time, sound));
                }
                break;
        }
    }


	protected override void Awake()
	{
		base.Awake();
        _instance = this;
		// Requires a ScreenText on the same object and a grandparent to move under. The HUD stays
		// disabled until the first message arrives.
		TextObject = GetComponent<ScreenText>();
		BackgroundAlpha = TextObject.BackgroundColor.a;
        IsEnabled = false;
        state = TaskState.Invisible;
		transform.parent = transform.parent.parent;
	}

    /// <summary>
    /// Scales the background by its authored alpha and sets the text alpha directly. For colored
    /// text, it also rebuilds the displayed string from the untouched original every time.
    /// </summary>
    protected float Alpha
    {
        get
        {
            return _alpha;
        }
        set
        {
            _alpha = value;
            Color col = TextObject.BackgroundColor; 
            col.a = value * BackgroundAlpha;
            TextObject.BackgroundColor = col;
            col = TextObject.TextColor;
			col.a = value;
			TextObject.TextColor = col;
            if(isColoredText)
            {
                TextObject.Text = SetAlphaColors(currentText, value);
            }
        }
    }

    private StringBuilder colorBuilder = new StringBuilder();
    /// <summary>
    /// Copies the text up to each "&lt;color=#", reads the next 8 hex digits as a color, multiplies
    /// its alpha by newAlpha and writes the tag back. Closing tags pass through as plain text.
    /// Every tag must carry exactly 8 hex digits, otherwise Substring reads the wrong span or
    /// throws.
    /// </summary>
    protected string SetAlphaColors(string original, float newAlpha)
    {
        int index = 0;
        while(index < original.Length)
        {
            int nextColor = original.IndexOf("<color=#", index);
            if(nextColor == -1)
            {
                colorBuilder.Append(original.Substring(index));
                break;
            }

            colorBuilder.Append(original.Substring(index, nextColor - index));
            string hexcolor = original.Substring(nextColor + 8, 8);
            Color col = Utils.ColorFromHexa(hexcolor);
            col.a = col.a * newAlpha;

            colorBuilder.Append("<color=#");
            colorBuilder.Append(Utils.ColorToHexa(col));
            colorBuilder.Append(">");

            // 8 characters for "<color=#", 8 hex digits and 1 for ">" give 17.
            index = nextColor + 17;
        }

        string ret = colorBuilder.ToString();
        // The builder is a reused field, so it is emptied before the next call.
        colorBuilder.Remove(0, colorBuilder.Length);
        return ret;
    }

    /// <summary>
    /// Keeps the original tags. SetAlphaColors always works from this string, so repeated fades
    /// never compound the scaled alphas.
    /// </summary>
    private string currentText;
    protected bool isColoredText = false;
    protected string Text
    {
        get
        {
            return currentText;
        }
        set
        {
            currentText = value;
            TextObject.Text = value;
            // Alpha rewrites the tags only when this is set, so plain text skips the string
            // rebuild each frame.
            isColoredText = value.Contains("<color=#");
        }
    }

	/// <summary>
	/// With an empty queue it starts the fade-out. Otherwise the next message replaces the text at
	/// once with no fade, and the state stays Visible.
	/// </summary>
	protected void FinishedText()
	{
		if(BufferedStrings.Count == 0)
		{
            timer = hudFadeTime;
            state = TaskState.FadingOut;
		}
		else
		{
			TaskMessage newtask = BufferedStrings.Dequeue();
			Text = newtask.Text;
			timer = newtask.Time;
			AudioClip sound = newtask.Sound;
			if(sound != null)
			{
				SoundManager.PlaySound(sound);
			}
		}
	}

	protected override void Update()
	{
        // Read once per frame so the state checks below all see the same click.
        bool userClick =  Input.GetMouseButtonDown(0);
        base.Update();
		
		timer -= Time.deltaTime;
		switch(state)
		{
			case TaskState.FadingIn:

				// For example, with hudFadeTime 0.5 and 0.2 left on the timer, Alpha is 1 - 0.4 =
				// 0.6.
				Alpha = 1 - timer / hudFadeTime;
				if(timer < 0 || userClick )
				{
					Alpha = 1;
					timer = messageTimer;
					state = TaskState.Visible;

                    // A click during the fade-in jumps to full alpha and also ends that message
                    // immediately.
                    if(userClick)
                    {
                        FinishedText();
                    }
				}
				break;

			case TaskState.Visible:
				if(timer < 0 || userClick)
				{
					FinishedText();
				}
				break;

			case TaskState.FadingOut:
				// For example, with 0.1 left out of 0.5, Alpha is 0.2. The state stays FadingOut
				// after disabling, so the next ShowText takes the restart branch.
				Alpha = timer / hudFadeTime;
                if(timer < 0)
                {
                    IsEnabled = false;
                }
				break;

		}
	}
}
