/// <summary>
/// Chapter data whose display name is looked up from NameID on each read.
/// </summary>
[System.Serializable]
public class Chapter
{
    public string ID;
    public string NameID;
    public string ClueBoardScene;

    public string Name
    {
        get { return TextBase.GetText(NameID); }
    }
}
