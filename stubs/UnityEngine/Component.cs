// Stand-in for Unity's Component, Behaviour and MonoBehaviour: messages, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, enableSent, started;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner == null ? base.name : owner.name; }
            set { if (owner == null) base.name = value; else owner.name = value; }
        }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool active { get { return owner.active; } set { owner.active = value; } }

        internal virtual bool IsEnabled { get { return true; } }

        internal void Wake()
        {
            if (!awoken) { awoken = true; Engine.Send(this, "Awake", null); }
            if (IsEnabled && !enableSent && !destroyed) { enableSent = true; Engine.Send(this, "OnEnable", null); }
        }

        internal void Sleep()
        {
            if (enableSent) { enableSent = false; Engine.Send(this, "OnDisable", null); }
            Engine.StopCoroutines(this, null);
        }

        public bool CompareTag(string tag) { return owner.tag == tag; }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        internal override bool IsEnabled { get { return enabledValue; } }

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (owner == null || !owner.inScene || !owner.activeInHierarchy || destroyed) return;
                if (value) Wake();
                else if (enableSent) { enableSent = false; Engine.Send(this, "OnDisable", null); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Engine.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public bool IsInvoking() { return Engine.IsInvoking(this, null); }

        /// <summary>
        /// This has no check for an inactive object; Unity refuses to start a coroutine on an
        /// inactive GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, value), methodName);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (lastFrame == Time.frameCount) return false;
            if (waiting is WaitForSeconds) return Time.time >= resumeAt;
            if (waiting is WWW) return ((WWW)waiting).isDone;
            if (waiting is Coroutine) return ((Coroutine)waiting).done;
            if (waiting is AsyncOperation) return ((AsyncOperation)waiting).isDone;
            // WaitForEndOfFrame lands here, so it resumes in the next frame's coroutine pass after
            // Update, not at the end of the current frame as in Unity.
            return true;
        }

        internal void Resume()
        {
            lastFrame = Time.frameCount;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                waiting = current;
                if (current is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                return;
            }
        }
    }
}
