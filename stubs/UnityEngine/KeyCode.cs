// Stand-in for the Unity engine, written for this project: the KeyCode enum (Unity's values).
namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        KeypadEnter = 271,
    }
}
