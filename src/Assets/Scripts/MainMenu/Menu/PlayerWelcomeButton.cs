/// <summary>
/// Shows the current profile's name, set at Start and whenever UpdateName is called, and opens the
/// main menu's player selector when clicked.
/// </summary>
public class PlayerWelcomeButton : ScreenObject
{
    public ScreenText PlayerNameObject;

    public MainMenu MenuMaster;

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        MenuMaster.ShowPlayerSelector();
    }

    public void UpdateName()
    {
        PlayerNameObject.Text = ProfileManager.CurrentProfileName;
    }

    protected override void Start()
    {
        base.Start();
        UpdateName();
    }
}
