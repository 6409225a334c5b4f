// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine, UnityEngine.CoreModule).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;
        internal bool destroying;

        /// <summary>
        /// After destruction this still reaches the old game object, because gameObject is never
        /// cleared here. Unity throws a MissingReferenceException instead.
        /// </summary>
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override string GetName() => gameObject != null ? gameObject.name : base.GetName();
        internal override void SetName(string value)
        {
            if (gameObject != null) gameObject.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (destroyed || destroying || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null) Coroutine.StopAll(this, routine);
        }

        public void StopAllCoroutines() => Coroutine.StopAll(this, null);
    }
}
