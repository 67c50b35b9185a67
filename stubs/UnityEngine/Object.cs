// Stand-in for the Unity engine: the objects, components and transforms that the game's scripts use.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// The rotation argument is ignored and only position is set in this stub, unlike Unity,
        /// which applies the given rotation to the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Copy(source, null);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            return copy as T ?? copy.GetComponent<T>();
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name);
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.eulerAngles = source.transform.eulerAngles;
            copy.SetActive(source.activeSelf);
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    // Components are copied shallowly, so array and list fields stay shared with
                    // the original, unlike Unity's clones; Awake also runs here even when the copy
                    // is inactive, which Unity skips.
                    copy.Attach((Component)component.MemberwiseClone());
                }
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                Copy(source.transform.GetChild(i).gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Only a game object is accepted; it is detached, deactivated and kept from starting,
        /// whereas Unity also destroys single components and afterwards makes the object compare
        /// equal to null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.parent = null;
            gameObject.SetActive(false);
            foreach (Component component in gameObject.components)
            {
                Engine.Remove(component as MonoBehaviour);
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            Attach(new Transform());
        }

        public bool activeSelf { get; private set; }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.Add(component as MonoBehaviour);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public Vector3 position
        {
            // World position adds only the parent's position, ignoring parent rotation and scale,
            // unlike Unity.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = worldPosition;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Run(routine);
        }
    }
}
