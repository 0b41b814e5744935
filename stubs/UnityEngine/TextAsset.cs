// Stand-in for the Unity engine, written for this project: TextAsset (a text file loaded by Resources.Load).
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] data;
        private string textValue;

        // As in later Unity versions: a text asset made from a string (tests use it for script assets).
        public TextAsset(string text)
        {
            textValue = text ?? "";
        }

        internal TextAsset(byte[] bytes, string name)
        {
            data = bytes;
            objectName = name;
        }

        // UTF-8 (a byte order mark is dropped).
        public string text
        {
            get
            {
                if (textValue == null)
                {
                    using (StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) textValue = r.ReadToEnd();
                }
                return textValue;
            }
        }

        public override string ToString() { return text; }
    }
}
