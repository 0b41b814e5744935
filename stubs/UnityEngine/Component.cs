// Stand-in for the Unity engine, written for this project: Component and Behaviour.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner == null ? null : owner.transform; } }

        /// <summary>
        /// A Component with no owner keeps and reports its own name here; in Unity every component
        /// belongs to a GameObject, so its name is always that object's name.
        /// </summary>
        internal override string GetObjectName() { return owner == null ? objectName : owner.name; }

        internal override void SetObjectName(string value)
        {
            if (owner == null) objectName = value;
            else owner.name = value;
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        // Unity 4 shortcuts.
        public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }

        public Animation animation { get { return owner.GetComponent<Animation>(); } }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        // Switching a MonoBehaviour raises OnEnable/OnDisable when its object is active.
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null) Scene.UpdateState(mb);
            }
        }
    }
}
