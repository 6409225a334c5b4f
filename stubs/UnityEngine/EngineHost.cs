// Stand-in for the Unity player loop: the object registry, messages, frames and end-of-frame destruction (Unity engine, UnityEngine.CoreModule).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Only these eight messages are ever sent here, whereas Unity also sends FixedUpdate,
        /// physics, rendering and many other callbacks, none of which fire in this stub.
        /// </summary>
        internal enum Message { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit }

        /// <summary>
        /// Each Step advances time by this fixed 1/60 s however long the frame really took, whereas
        /// Unity takes deltaTime from the measured frame time.
        /// </summary>
        private const double FrameSeconds = 1.0 / 60.0;
        private static readonly string[] MessageNames = Enum.GetNames(typeof(Message));
        private static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();
        private static readonly List<(Object target, double due)> s_PendingDestroy = new List<(Object, double)>();

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool inStep;
        internal static bool inEndOfFrame;

        public static event Action Ticked;
        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }

        public static IReadOnlyList<GameObject> RootObjects() => roots.ToArray();

        public static void Step()
        {
            inStep = true;
            try
            {
                Time.Advance(FrameSeconds);
                RunStarts();
                Broadcast(Message.Update);
                Coroutine.RunFramePass(false);
                Raise(Ticked);
                Broadcast(Message.LateUpdate);
                inEndOfFrame = true;
                Coroutine.RunFramePass(true);
                inEndOfFrame = false;
                ProcessPendingDestroy();
            }
            finally
            {
                inStep = false;
                inEndOfFrame = false;
            }
        }

        public static void Reset()
        {
            for (int round = 0; round < 8 && roots.Count > 0; round++) DestroyHierarchies(new List<GameObject>(roots));
            roots.Clear();
            s_PendingDestroy.Clear();
            Coroutine.Clear();
            Time.Clear();
            QuitRequested = false;
            Debug.StartPlayerLog();
            Raise(Resetting);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (Component c in Collect(Message.OnApplicationQuit, false))
            {
                if (!c.destroyed && c.enabledCalled) Send(c, Message.OnApplicationQuit);
            }
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action handler in handlers.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 16; round++)
            {
                var pending = new List<Component>();
                foreach (GameObject root in roots.ToArray()) CollectUnstarted(root, pending);
                if (pending.Count == 0) return;
                foreach (Component c in pending)
                {
                    if (c.destroyed || c.started || !c.enabledCalled) continue;
                    c.started = true;
                    Send(c, Message.Start);
                }
            }
        }

        private static void CollectUnstarted(GameObject go, List<Component> into)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (Component c in go.components)
            {
                if (c.enabledCalled && !c.started) into.Add(c);
            }
            foreach (Transform child in go.transform.children) CollectUnstarted(child.gameObject, into);
        }

        private static void Broadcast(Message message)
        {
            foreach (Component c in Collect(message, true))
            {
                if (!c.destroyed && c.enabledCalled && c.started) Send(c, message);
            }
        }

        private static List<Component> Collect(Message message, bool startedOnly)
        {
            var into = new List<Component>();
            foreach (GameObject root in roots.ToArray()) Collect(root, message, startedOnly, into);
            return into;
        }

        private static void Collect(GameObject go, Message message, bool startedOnly, List<Component> into)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (Component c in go.components)
            {
                if (c.enabledCalled && (c.started || !startedOnly) && Lookup(c.GetType())[(int)message] != null) into.Add(c);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject, message, startedOnly, into);
        }

        private static MethodInfo[] Lookup(Type type)
        {
            if (s_Messages.TryGetValue(type, out MethodInfo[] methods)) return methods;
            methods = new MethodInfo[MessageNames.Length];
            for (int i = 0; i < MessageNames.Length; i++)
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(MessageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        methods[i] = m;
                        break;
                    }
                }
            }
            s_Messages[type] = methods;
            return methods;
        }

        internal static void Send(Object target, Message message)
        {
            MethodInfo method = Lookup(target.GetType())[(int)message];
            if (method == null) return;
            try
            {
                // The return value is dropped, so a Start declared to return IEnumerator never
                // runs its body here, whereas Unity runs such a Start as a coroutine.
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
        }

        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.destroying || c.gameObject == null) return;
            bool active = c.gameObject.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Send(c, Message.Awake);
                if (c.destroyed || c.destroying) return;
                active = c.gameObject.activeInHierarchy;
            }
            bool want = active && (!(c is Behaviour b) || b.m_Enabled);
            if (want && !c.enabledCalled)
            {
                c.enabledCalled = true;
                Send(c, Message.OnEnable);
            }
            else if (!want && c.enabledCalled)
            {
                c.enabledCalled = false;
                Send(c, Message.OnDisable);
            }
            if (!active && c is MonoBehaviour mb) Coroutine.StopAll(mb, null);
        }

        internal static void HierarchyActivationChanged(GameObject go)
        {
            var objects = new List<GameObject>();
            Subtree(go, objects);
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.components.ToArray()) Refresh(c);
            }
        }

        private static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children) Subtree(child.gameObject, into);
        }

        internal static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
        {
            var objects = new List<GameObject>();
            foreach (GameObject root in roots) Subtree(root, objects);
            foreach (GameObject go in objects)
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T self) yield return self;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found && !c.destroyed) yield return found;
                }
            }
        }

        internal static void MarkForDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            s_PendingDestroy.Add((obj, Time.timeDouble + delay));
        }

        private static void ProcessPendingDestroy()
        {
            for (int round = 0; round < 64; round++)
            {
                var due = new List<Object>();
                for (int i = 0; i < s_PendingDestroy.Count; i++)
                {
                    if (s_PendingDestroy[i].due <= Time.timeDouble + 1e-6)
                    {
                        due.Add(s_PendingDestroy[i].target);
                        s_PendingDestroy.RemoveAt(i--);
                    }
                }
                if (due.Count == 0) return;
                foreach (Object obj in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    if (!go.destroying) DestroyHierarchies(new List<GameObject> { go });
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed: " + t.name);
                    break;
                case Component c:
                    if (c.destroying) return;
                    c.destroying = true;
                    if (c is MonoBehaviour mb) Coroutine.StopAll(mb, null);
                    if (c.enabledCalled)
                    {
                        c.enabledCalled = false;
                        Send(c, Message.OnDisable);
                    }
                    if (c.awoken) Send(c, Message.OnDestroy);
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    break;
                case ScriptableObject so:
                    Send(so, Message.OnDisable);
                    Send(so, Message.OnDestroy);
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyHierarchies(List<GameObject> tops)
        {
            var objects = new List<GameObject>();
            foreach (GameObject top in tops)
            {
                if (!top.destroyed && !top.destroying) Subtree(top, objects);
            }
            var components = new List<Component>();
            foreach (GameObject go in objects)
            {
                go.destroying = true;
                foreach (Component c in go.components)
                {
                    if (c.destroying) continue;
                    c.destroying = true;
                    components.Add(c);
                }
            }
            foreach (Component c in components)
            {
                if (c is MonoBehaviour mb) Coroutine.StopAll(mb, null);
                if (!c.enabledCalled) continue;
                c.enabledCalled = false;
                Send(c, Message.OnDisable);
            }
            foreach (Component c in components)
            {
                if (c.awoken) Send(c, Message.OnDestroy);
            }
            foreach (GameObject top in tops)
            {
                if (!top.destroyed) top.transform.Detach();
            }
            foreach (Component c in components) c.destroyed = true;
            foreach (GameObject go in objects) go.destroyed = true;
        }
    }
}
