/// <summary>
/// Wraps an editable text box with OK and Cancel buttons for typing a profile name. The OK button
/// and the text box's own finished event both raise OnFinished, and Cancel raises OnCanceled, each
/// only when someone subscribes. Text reads and writes the box directly. Show enables the editor
/// and focuses the box, while hiding it is left to the subscribers.
/// </summary>
public class ProfileNameEdit : ScreenObject
{
    public ScreenButton OKButton;

    public ScreenButton CancelButton;

    public EditableText TextBox;

    public string Text
    {
        get
        {
            return TextBox.Text;
        }
        set
        {
            TextBox.Text = value;
        }
    }

    public delegate void EditBoxCallback(ProfileNameEdit x);

    public event EditBoxCallback OnFinished;

    public event EditBoxCallback OnCanceled;

    protected void Finished()
    {
        if (OnFinished != null)
        {
            OnFinished(this);
        }
    }

    protected void Canceled()
    {
        if (OnCanceled != null)
        {
            OnCanceled(this);
        }
    }

    public void Show()
    {
        IsEnabled = true;
        TextBox.HasFocus = true;
    }

    protected override void Awake()
    {
        base.Awake();
        OKButton.UserClick = (x) =>
            {
                Finished();
            };
        CancelButton.UserClick = (x) =>
            {
                Canceled();
            };
        TextBox.OnTextFinished += TextBox_OnTextFinished;
    }

    private void TextBox_OnTextFinished(EditableText text)
    {
        Finished();
    }
}
