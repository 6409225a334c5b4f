// Stand-in for the copying that UnityEngine.Object.Instantiate does: a deep copy whose inner references point into the copy (Unity engine, UnityEngine.CoreModule).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Instantiate, which copies only serialized fields and leaves the rest as the
    /// clone's constructor and field initializers set them, objects here are made without running
    /// constructors and then get every instance field below the engine base classes, private,
    /// [NonSerialized] and delegate fields included.
    /// </summary>
    internal sealed class Cloner
    {
        private enum Kind { Share, Array, Delegate, StructWithReferences, Deep }

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, Kind> s_Kinds = new Dictionary<Type, Kind>();
        private static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(GameObject), typeof(Transform), typeof(RectTransform)
        };

        /// <summary>
        /// One copy per original object, so two fields sharing an object still share one copy and
        /// cycles end; Unity copies plain [Serializable] classes inline, one copy per field, unless
        /// they use [SerializeReference].
        /// </summary>
        private readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        internal static Object Instantiate(Object original, Transform parent, bool keepLocal, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var cloner = new Cloner();
            switch (original)
            {
                case GameObject go:
                    return cloner.CloneHierarchy(go, parent, keepLocal, setPose, position, rotation);
                case Component c:
                    cloner.CloneHierarchy(c.gameObject, parent, keepLocal, setPose, position, rotation);
                    return (Object)cloner.map[c];
                default:
                    var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                    cloner.map[original] = copy;
                    cloner.CopyFields(original, copy);
                    copy.name = original.name + "(Clone)";
                    if (copy is ScriptableObject so) so.Created();
                    return copy;
            }
        }

        private GameObject CloneHierarchy(GameObject original, Transform parent, bool keepLocal, bool setPose, Vector3 position, Quaternion rotation)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CreateBare(original, pairs);
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to);
                if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
            }
            root.name = original.name + "(Clone)";
            Transform t = root.transform;
            t.Attach(parent, -1);
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (!keepLocal)
            {
                t.position = original.transform.position;
                t.rotation = original.transform.rotation;
            }
            if (root.activeInHierarchy) EngineHost.HierarchyActivationChanged(root);
            return root;
        }

        private GameObject CreateBare(GameObject original, List<(Component, Component)> pairs)
        {
            Transform sourceTransform = original.transform;
            var transform = (Transform)Activator.CreateInstance(sourceTransform.GetType(), true);
            transform.CopyLocalFrom(sourceTransform);
            var go = new GameObject(original.name, transform)
            {
                activeSelf = original.activeSelf,
                tag = original.tag,
                layer = original.layer,
                hideFlags = original.hideFlags
            };
            map[original] = go;
            map[sourceTransform] = transform;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in sourceTransform.children)
            {
                GameObject childCopy = CreateBare(child.gameObject, pairs);
                childCopy.transform.parentTransform = transform;
                transform.children.Add(childCopy.transform);
            }
            return go;
        }

        private void CopyFields(object from, object to)
        {
            foreach (FieldInfo field in Fields(from.GetType())) field.SetValue(to, Clone(field.GetValue(from)));
        }

        private object Clone(object value)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            Type type = value.GetType();
            Kind kind = KindOf(type);
            if (kind == Kind.Share) return value;
            if (kind == Kind.StructWithReferences)
            {
                object box = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, box);
                return box;
            }
            if (map.TryGetValue(value, out object done)) return done;
            switch (kind)
            {
                case Kind.Array:
                    var array = (Array)value;
                    var arrayCopy = (Array)array.Clone();
                    map[value] = arrayCopy;
                    if (array.Rank == 1 && !IsPlain(type.GetElementType()))
                    {
                        for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Clone(array.GetValue(i)), i);
                    }
                    return arrayCopy;
                case Kind.Delegate:
                    Delegate[] calls = ((Delegate)value).GetInvocationList();
                    var copies = new Delegate[calls.Length];
                    for (int i = 0; i < calls.Length; i++)
                    {
                        Delegate call = calls[i];
                        object target = call.Target;
                        object newTarget = target == null ? null : Clone(target);
                        copies[i] = ReferenceEquals(target, newTarget) ? call : Delegate.CreateDelegate(call.GetType(), newTarget, call.Method);
                    }
                    Delegate combined = Delegate.Combine(copies);
                    map[value] = combined;
                    return combined;
                default:
                    object copy = RuntimeHelpers.GetUninitializedObject(type);
                    map[value] = copy;
                    CopyFields(value, copy);
                    return copy;
            }
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.FieldType.IsPointer && !f.FieldType.IsByRefLike) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static Kind KindOf(Type type)
        {
            if (s_Kinds.TryGetValue(type, out Kind kind)) return kind;
            kind = Classify(type);
            s_Kinds[type] = kind;
            return kind;
        }

        private static Kind Classify(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsPointer) return Kind.Share;
            if (type.IsArray) return Kind.Array;
            if (typeof(Delegate).IsAssignableFrom(type)) return Kind.Delegate;
            if (typeof(Object).IsAssignableFrom(type)) return Kind.Share;
            if (type.IsValueType)
            {
                s_Kinds[type] = Kind.Share;
                foreach (FieldInfo f in Fields(type))
                {
                    if (!IsPlain(f.FieldType)) return Kind.StructWithReferences;
                }
                return Kind.Share;
            }
            if (Fields(type).Length == 0) return Kind.Share;
            // Framework collections such as Dictionary are copied deeply here, though Unity
            // serializes List<T> but not Dictionary, which its clone keeps as constructed.
            if (IsFramework(type.Assembly))
            {
                bool collection = (type.Namespace ?? "").StartsWith("System.Collections");
                foreach (Type i in type.GetInterfaces())
                {
                    Type d = i.IsGenericType ? i.GetGenericTypeDefinition() : i;
                    if (d == typeof(IComparer) || d == typeof(IEqualityComparer) || d == typeof(IComparer<>) || d == typeof(IEqualityComparer<>)) collection = false;
                }
                return collection ? Kind.Deep : Kind.Share;
            }
            if (type.IsDefined(typeof(CompilerGeneratedAttribute), false)) return Kind.Deep;
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine.Events") return Kind.Deep;
            }
            // A class that is neither [Serializable] nor compiler-generated is shared by reference
            // with the original; Unity does not serialize such a field, so its clone keeps
            // whatever the constructor set.
            return Kind.Share;
        }

        private static bool IsPlain(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsPointer || type.IsValueType && KindOf(type) == Kind.Share;

        private static bool IsFramework(Assembly assembly)
        {
            string name = assembly.GetName().Name ?? "";
            return assembly == typeof(object).Assembly || name == "mscorlib" || name == "netstandard" || name.StartsWith("System") || name.StartsWith("Microsoft");
        }
    }
}
