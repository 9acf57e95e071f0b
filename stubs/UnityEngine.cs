// Stand-ins for the game engine (UnityEngine) and its text component (TMPro): components on objects
// under parent transforms, and text that is held, not drawn.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // A copy of the component on a new object, put under parent as its last child.
        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            var copy = (T)original.MemberwiseClone();
            new GameObject().Attach(copy).transform.SetParent(parent);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject()
        {
            transform = Attach(new Transform());
        }

        internal Transform transform { get; }

        // Creates the component and calls its Awake, as the engine does.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        internal T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject { get; set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();

        private Transform _parent;

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetSiblingIndex(int index)
        {
            _parent._children.Remove(this);
            _parent._children.Insert(index, this);
        }

        internal void SetParent(Transform parent)
        {
            _parent = parent;
            parent._children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI
    {
        public string text { get; set; }
    }
}
