// Stand-in for the Unity engine, written for this project: Shader (a name; Find hands out one object per name).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        // No shader files exist in the stand-in, so every name is found.
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            Shader shader;
            if (!found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader(name);
                found[name] = shader;
            }
            return shader;
        }
    }
}
