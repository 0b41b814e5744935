/*
 * A single tutorial popup driven through static methods. Show writes the text, moves the window to
 * (0, 0, -20) and, given a target object name, shifts the window sideways and asks GameMaster to
 * hint that object. Delayed calls made while the window is open are queued. Close shows the next
 * queued tutorial or hides the window, and StartTutorial asks the user whether tutorials should
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialWindow : ScreenObject 
{
	public AudioClip[] OpenSounds;
    private struct DelayedInfo
    {
        public bool Forced;
        public string TutorialText;
        public string Target;
        public DelayedInfo(string text, string target, bool forced)
        {
            Forced = forced;
            TutorialText = text;
            Target = target;
        }
    }


	/// <summary>
	/// Set in Start; Show, Close and IsActive do nothing (IsActive returns false) while it is null.
	/// </summary>
	protected static TutorialWindow _instance = null;
    private Queue<DelayedInfo> DelayedTutorials = new Queue<DelayedInfo>();

	public static bool IsActive
	{
		get
		{
			return _instance != null ? _instance.IsEnabled : false;
		}
	}

	/// <summary>
	/// Stays true until StartTutorial's dialog or SkipTutorial changes it.
	/// </summary>
	protected static bool _tutorialEnabled = true;

	public static void StartTutorial(string tutText)
	{
		// TutorialStartWindow stays true until the user answers; OK keeps tutorials on, and any
		// other answer turns them off.
		TutorialStartWindow = true;
		TutorialEnabled = true;
		HudMessage.ShowMessage(TextBase.GetText("GUI_TUTORIAL"), tutText, (mes, rval) =>
		{
			if(rval == HudMessage.MessageType.OK)
			{
				TutorialEnabled = true;
			}
			else
			{
				TutorialEnabled = false;
			}
			TutorialStartWindow = false;
		}, 0, HudMessage.MessageType.OKCANCEL);
	}
    public static bool TutorialStartWindow = false;

	public static bool TutorialEnabled
	{
		get
		{
			return _tutorialEnabled;
		}
		set
		{
			_tutorialEnabled = value;
		}
	}

	public static void Show(string tutorialText, string target = null, bool delayed = false, bool forced = false)
	{
		// A forced tutorial is shown even while tutorials are turned off.
		if (!TutorialEnabled & !forced)
		{
			return;
		}

		if (_instance != null)
		{
            // A delayed tutorial waits only if the window is already showing; otherwise it is
            // shown at once.
            if(delayed && _instance.IsEnabled)
            {
                _instance.DelayedTutorials.Enqueue(new DelayedInfo(tutorialText, target, forced));
            }
            else
            {
                _instance.transform.position = new Vector3(0, 0, -20);
                _instance.IsEnabled = true;
                _instance.messageArea.Text = tutorialText;
                // JustShown stops a click in this same frame from closing the new window through
                // UserClicked, and LateUpdate clears it.
                JustShown = true;

                ScreenObject targetObject = null;
                if (!string.IsNullOrEmpty(target))
                {
                    targetObject = Utils.FindInScene<ScreenObject>(target);
                }
                if (targetObject != null)
                {
                    Rect targetArea = targetObject.GetArea(false, false, false);
                    Vector3 pos = _instance.transform.position;
                    // The offset is applied to x = 0, not to the target: a target centred at x 900
                    // puts the window at x -340, and one at 400 puts it at x 270.
                    if (targetArea.center.x > 850)
                    {
                        pos.x -= 340;
                    }
                    else
                    {
                        pos.x += 270;
                    }
                    _instance.transform.position = pos;
                    GameMaster.ShowHintOnObject(targetObject, null);
                }
            }
		}
	}

	public static void Close(bool withSounds = true)
	{
		if (_instance != null)
		{
            // Closing while tutorials are queued hands the next one to Show instead of hiding the
            // window, and plays no close sound.
            if(_instance.DelayedTutorials.Count > 0)
            {
                DelayedInfo info = _instance.DelayedTutorials.Dequeue();
                Show(info.TutorialText, info.Target, false, info.Forced);
            }
            else
            {
                if (withSounds)
                {
                    SoundManager.PlaySound(GameMaster.Instance.WindowCloseSound);
                }
                _instance.IsEnabled = false;
            }
		}
	}

	protected static bool JustShown = false;
	public static void UserClicked()
	{
		if (!JustShown)
		{
			Close();
		}
	}

	public void SkipTutorial()
	{
		// From now on, Show calls that are not forced return immediately.
		TutorialEnabled = false;
		Close();
	}

	public override void OnMouseClick(Sprite sprite, float x, float y)
	{
		base.OnMouseClick(sprite, x, y);

		Close();
	}
	
	void LateUpdate()
	{
		JustShown = false;
	}
    private ScreenText messageArea;

    protected override void Start()
	{
		base.Start();
		_instance = this;
        // Moves the window up one level in the hierarchy, so its parent must itself have a parent.
        transform.parent = transform.parent.parent;
        messageArea = transform.FindChild("message_area").GetComponent<ScreenText>();
        messageArea.Text = string.Empty;

		(GetSubobject("close_button", false) as ScreenButton).UserClick = (x) =>
		{
			Close();
		};

		(GetSubobject("buttonskip", false) as ScreenButton).UserClick = (x) =>
		{
			SkipTutorial();
		};

        // Starts hidden, without the close sound.
        Close(false);
	}
}
