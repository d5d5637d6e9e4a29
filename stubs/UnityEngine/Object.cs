// Stand-in for UnityEngine's Object (the engine is not available here): names, ids, destroy, instantiate, null-on-destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        readonly int m_id = ++s_nextId;
        string m_name = "";
        internal bool m_destroyed;

        /// <summary>
        /// The name can still be read and written after the object is destroyed in this stub,
        /// unlike Unity, which throws a MissingReferenceException.
        /// </summary>
        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }

        public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return Same(this, o as Object) && (o is Object || o == null); }
        public override int GetHashCode() { return m_id; }

        static bool Same(Object a, Object b)
        {
            if ((object)a == null) return (object)b == null || b.m_destroyed;
            if ((object)b == null) return a.m_destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object a, Object b) { return Same(a, b); }
        public static bool operator !=(Object a, Object b) { return !Same(a, b); }
        public static implicit operator bool(Object o) { return !Same(o, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.DeferDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (obj) Engine.Kill(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.m_keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (go.m_asset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        // Copies like the engine's serializer: a new instance, then the serialized fields, with references into the
        // copied hierarchy pointing at the copies.
        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, original.GetType(), map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject top = CloneTree(root, null, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, c.GetType(), map, 0);
                    if (c is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
                }
            foreach (object o in new List<object>(map.Values)) if (o is Component c) c.OnCloned();
            top.name = root.name + "(Clone)";
            if (place)
            {
                top.transform.position = position;
                top.transform.rotation = rotation;
            }
            Engine.RefreshTree(top);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform st = src.transform, t = go.transform;
            map[src] = go;
            map[st] = t;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                map[c] = go.Attach((Component)NewInstance(c.GetType()));
            }
            foreach (Transform child in st.m_children) CloneTree(child.gameObject, t, map);
            return go;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineType(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return Marked(t) && !t.IsAbstract && !t.IsGenericType && !t.FullName.StartsWith("System.");
        }

        static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type ty = type; !IsBase(ty); ty = ty.BaseType)
            {
                bool engine = IsEngineType(ty);
                foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For script types this stub copies only public fields, unlike Unity, which
                    // also copies private fields marked [SerializeField].
                    if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType)
                        || !f.IsPublic)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        // A scene or prefab object comes out of the serializer with empty strings, arrays, lists
        // and [Serializable] values where its fields were left null.
        internal static void FillSerialized(object o, Type type, int depth)
        {
            for (Type ty = type; !IsBase(ty) && !IsEngineType(ty); ty = ty.BaseType)
                foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type t = f.FieldType;
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(t) || typeof(Object).IsAssignableFrom(t)
                        || !f.IsPublic || f.GetValue(o) != null) continue;
                    if (t == typeof(string)) f.SetValue(o, "");
                    else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType) f.SetValue(o, Activator.CreateInstance(t));
                    else if (t.IsClass && !IsEngineType(t) && depth < 7)
                    {
                        object n = NewInstance(t);
                        FillSerialized(n, t, depth + 1);
                        f.SetValue(o, n);
                    }
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null string, array, list or [Serializable] value stays null in this copy, unlike
            // Unity, whose serializer turns it into an empty or new value.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) n.Add(CopyValue(x, map, depth));
                return n;
            }
            if (depth < 10 && !t.IsGenericType && !t.FullName.StartsWith("System.") && (Marked(t) || IsEngineType(t)) && !(v is Delegate))
            {
                // The copy is built as the value's runtime type, so a derived instance stays
                // derived, unlike Unity, which copies a plain serialized field as the field's
                // declared type.
                object n = NewInstance(t);
                CopyFields(v, n, t, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
