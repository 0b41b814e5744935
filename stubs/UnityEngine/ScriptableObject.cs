// Stand-in for the Unity engine, written for this project: ScriptableObject.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal static ScriptableObject CreateInstance(System.Type type)
        {
            ScriptableObject so = (ScriptableObject)Cloner.CreateInstance(type);
            Serialization.FillDefaults(so, 0);
            return so;
        }
    }
}
