/// <summary>
/// Holds one clue's serializable data: its chapter, ID, text-table ids, hidden flag and inventory
/// icon. Name and Description are looked up through TextBase each time they are read. Hint uses the
/// raw lookup and returns a fixed marker string when the id has no text. The copy constructor calls
/// CopyFrom, which assigns every field from the source one by one.
/// </summary>
[System.Serializable]
public class Clue
{
    protected const string HintMissingText = "!!!Clue hint not set!!!";
    public string Chapter;
    public string ID;
    public string NameID;
    public string DescriptionID;
    public string HintID;
    public bool HiddenClue;

    public PackedTexture InventoryIcon;

    /// <summary>
    /// Default constructor just for XML serializer
    /// </summary>
    public Clue() { }

    /// <summary>
    /// Copy constructor creating copy of source
    /// </summary>
    /// <param name="source">object to copy from</param>
    public Clue(Clue source) { CopyFrom(source); }

    public string Name
    {
        get { return TextBase.GetText(NameID); }
    }

    public string Description
    {
        get { return TextBase.GetText(DescriptionID); }
    }

    public string Hint
    {
        get {
            var hintText = TextBase.GetRawText(HintID);
            return hintText == null? HintMissingText : hintText;
        }
    }

    public void CopyFrom(Clue source)
    {
        Chapter = source.Chapter;
        ID = source.ID;
        NameID = source.NameID;
        DescriptionID = source.DescriptionID;
        HintID = source.HintID;
        HiddenClue = source.HiddenClue;
        InventoryIcon = source.InventoryIcon;
    }
}
