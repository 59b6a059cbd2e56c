// Stand-in for UnityEngine.Object and ScriptableObject: names, Unity's "destroyed equals null", Instantiate (a copy of a
// hierarchy, its arrays and lists copied, with its inner references pointed at the copies), Destroy at frame end,
// DontDestroyOnLoad and the finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
                Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject))
                return Engine.Objects.Where(g => g.activeInHierarchy).ToArray();
            return Engine.Objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return Instantiate(original);
            Dictionary<Object, Object> map = CopyHierarchy(source, parent, instantiateInWorldSpace);
            return map[original];
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source != null)
                return CopyHierarchy(source, null, true)[original];
            // A copy made here is field by field, so its arrays, lists and nested class fields
            // stay shared with the original; Unity builds the copy from serialized data, which
            // gives it arrays and lists of its own.
            Object copy = (Object)original.MemberwiseClone();
            copy.instanceId = ++nextId;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies the hierarchy under root, points the copies' references into it at the copies, then wakes them.
        static Dictionary<Object, Object> CopyHierarchy(GameObject root, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(root, map);
            copy.name = root.name + "(Clone)";
            foreach (Object o in map.Values)
                if (o is Component c)
                    RemapFields(c, map);
            copy.transform.SetParent(parent, worldPositionStays);
            Engine.Wake(copy);
            return map;
        }

        static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            go.layer = source.layer;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var cc = (Component)c.MemberwiseClone();
                cc.instanceId = ++nextId;
                cc.go = go;
                (cc as MonoBehaviour)?.ResetState();
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.ToArray())
                CopyObject(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>
        /// Only fields that directly hold an Object, a one-dimensional array or a List&lt;&gt; are
        /// pointed at the copies. An Object held inside a nested class or struct keeps pointing at
        /// the original, and a nested class instance stays shared between original and copy,
        /// whereas Unity's serialized copy duplicates it and remaps the references inside.
        /// </summary>
        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object copy))
                        f.SetValue(c, copy);
                    // an array or list is copied, its elements inside the hierarchy pointed at their copies
                    else if (value is IList list && (value is Array a ? a.Rank == 1
                        : value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        list = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] is Object e && map.TryGetValue(e, out Object ec))
                                list[i] = ec;
                        f.SetValue(c, list);
                    }
                    // delegates and runtime event listeners are not serialized, so a copy starts without them
                    else if (value is Delegate)
                        f.SetValue(c, null);
                    else if (value is Events.UnityEventBase)
                        f.SetValue(c, Activator.CreateInstance(value.GetType()));
                }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.InitSerializedFields(so, 0);
            so.name = "";
            Engine.SendMessage(so, "Awake");
            Engine.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
