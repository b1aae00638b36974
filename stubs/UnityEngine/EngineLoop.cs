// Stand-in for Unity's player loop (UnityEngine): the object registry, lifecycle messages
// (Awake/OnEnable/Start/Update/LateUpdate/OnGUI/OnDisable/OnDestroy), coroutines, SendMessage,
// deferred Destroy and scene loads. The host and tests drive it with RunFrame; BeginBuild/EndBuild
// hold back Awake/OnEnable while the host wires a scene or prefab; Reset clears everything (tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Component> s_pending = new List<Component>();
        static readonly List<Component> s_startQueue = new List<Component>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static int s_buildDepth;
        static readonly List<KeyValuePair<GameObject, Type>> s_adding = new List<KeyValuePair<GameObject, Type>>();

        // ---- frame ----

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            // One physics step a frame; none while time stands still (timeScale 0), as in Unity.
            if (Time.timeScale > 0f)
            {
                // Exactly one FixedUpdate pass runs per frame here, whatever deltaTime is, unlike
                // Unity, which runs as many fixed steps as fixedDeltaTime fits into the elapsed
                // time, which can be zero or several in one frame.
                Pass("FixedUpdate");
                Physics.ProcessTriggers();
                RunCoroutines(false, true);
            }
            Pass("Update");
            RunCoroutines(false);
            Pass("LateUpdate");
            // OnGUI is sent once per frame here, unlike Unity, which sends it several times per
            // frame, once for each GUI event such as Layout and Repaint.
            Pass("OnGUI");
            GUILayout.EndPass();
            RunCoroutines(true);
            // Queued destroys take effect only here, after LateUpdate, OnGUI and the end-of-frame
            // coroutines, unlike Unity, which completes them after the current Update loop and
            // before rendering, so before any WaitForEndOfFrame coroutine resumes.
            ProcessDestroys();
            SceneManager.ProcessPending();
            Compact();
        }

        /// <summary>Components created until the matching EndBuild are not woken until then.</summary>
        public static void BeginBuild() { s_buildDepth++; }

        /// <summary>Wakes (Awake + OnEnable, creation order) every pending component that is active in hierarchy.</summary>
        public static void EndBuild()
        {
            if (s_buildDepth == 0 || --s_buildDepth > 0) return;
            Component[] pending = s_pending.ToArray();
            s_pending.Clear();
            foreach (Component c in pending) c.m_pending = false;
            foreach (Component c in pending)
                if (!c.m_destroyed && !c.m_gameObject.IsAsset && c.m_gameObject.activeInHierarchy) Wake(c);
        }

        /// <summary>Destroys everything, clears the registries and resets time, resources and scenes (for tests).</summary>
        public static void Reset()
        {
            s_buildDepth = 0;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
            s_objects.Clear(); s_pending.Clear(); s_startQueue.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            SceneManager.Reset();
            Application.QuitRequested = false;
        }

        static void Compact()
        {
            s_objects.RemoveAll(g => g.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- registry and lifecycle ----

        internal static void RegisterGameObject(GameObject go) { s_objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_objects.Where(g => !g.m_destroyed && !g.IsAsset).ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.m_destroyed || !(includeInactive || go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool defaults)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add " + type + " to " + go.name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_transform is RectTransform)) SwapToRect(go);
                return go.m_transform;
            }
            // Two classes may require each other (Character, CharacterAnimator): one being added is not added again.
            var adding = new KeyValuePair<GameObject, Type>(go, type);
            s_adding.Add(adding);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null && !s_adding.Contains(new KeyValuePair<GameObject, Type>(go, t))) AddComponent(go, t, defaults);
            s_adding.Remove(adding);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (defaults) Cloner.ApplyDefaults(c);
            RegisterComponent(c);
            return c;
        }

        internal static void RegisterComponent(Component c)
        {
            if (s_buildDepth > 0) { c.m_pending = true; s_pending.Add(c); }
            else if (!c.m_gameObject.IsAsset && c.m_gameObject.activeInHierarchy) Wake(c);
        }

        static void SwapToRect(GameObject go)
        {
            Transform old = go.m_transform;
            var rt = new RectTransform();
            rt.m_gameObject = go;
            rt.CopyFrom(old);
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_children) { child.m_parent = rt; rt.m_children.Add(child); }
            old.m_children.Clear();
            go.m_components[go.m_components.IndexOf(old)] = rt;
            go.m_transform = rt;
            old.m_destroyed = true;
        }

        static void Wake(Component c)
        {
            if (!c.m_awake)
            {
                c.m_awake = true;
                Send(c, "Awake");
            }
            Enable(c);
        }

        static void Enable(Component c)
        {
            if (c.m_destroyed || !c.m_awake || c.m_onEnabled || !c.IsEnabled || !c.m_gameObject.activeInHierarchy) return;
            c.m_onEnabled = true;
            Send(c, "OnEnable");
            if (!c.m_started && !c.m_startQueued && c is Behaviour)
            {
                c.m_startQueued = true;
                s_startQueue.Add(c);
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_onEnabled) return;
            c.m_onEnabled = false;
            Send(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_pending || !b.m_awake || b.m_destroyed) return;
            if (b.m_enabled) Enable(b);
            else Disable(b);
        }

        /// <summary>Called after activeSelf or the parent changed; wakes or disables the subtree.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_destroyed || go.IsAsset) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_pending && !c.m_destroyed) Wake(c);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf) Activate(child.m_gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour) StopCoroutinesOf((MonoBehaviour)c);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf) Deactivate(child.m_gameObject);
        }

        static void RunStarts()
        {
            while (s_startQueue.Count > 0)
            {
                Component[] queue = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (Component c in queue)
                {
                    c.m_startQueued = false;
                    if (c.m_destroyed || c.m_started || !c.m_onEnabled) continue;
                    c.m_started = true;
                    IEnumerator routine = Send(c, "Start") as IEnumerator;
                    if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine);
                }
            }
        }

        static void Pass(string message)
        {
            var list = new List<Component>();
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed) list.AddRange(go.m_components);
            foreach (Component c in list)
                if (c.m_started && c.m_onEnabled && !c.m_destroyed) Send(c, message);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay) { s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        static void ProcessDestroys()
        {
            while (true)
            {
                var due = s_destroyQueue.Where(e => e.Value <= Time.time).ToList();
                if (due.Count == 0) return;
                s_destroyQueue.RemoveAll(e => e.Value <= Time.time);
                foreach (var e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> all = go.Descendants(true).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Disable(c);
                        if (c is MonoBehaviour) StopCoroutinesOf((MonoBehaviour)c);
                    }
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                        if (c.m_awake) Send(c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components) c.m_destroyed = true;
                }
                Transform t = go.m_transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (comp != null)
            {
                Disable(comp);
                if (comp is MonoBehaviour) StopCoroutinesOf((MonoBehaviour)comp);
                if (comp.m_awake) Send(comp, "OnDestroy");
                comp.m_gameObject.m_components.Remove(comp);
                comp.m_destroyed = true;
            }
            else
            {
                if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
                obj.m_destroyed = true;
            }
        }

        // ---- messages ----

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The instance methods of that name with 0 or 1 parameter, most derived class first.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_methods.TryGetValue(type, out byName)) s_methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
                byName[name] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>Calls a message with no argument; exceptions are logged. Returns what it returned.</summary>
        internal static object Send(Object target, string name)
        {
            foreach (MethodInfo m in Methods(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Invoke(m, target, null);
            return null;
        }

        /// <summary>Calls name on target with value if it takes one (or with none); false if there is no such method.</summary>
        internal static bool TryCall(Object target, string name, object value, out object result)
        {
            result = null;
            MethodInfo zero = null;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] p = m.GetParameters();
                if (p.Length == 0) { if (zero == null) zero = m; continue; }
                Type pt = p[0].ParameterType;
                if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
                {
                    result = Invoke(m, target, new[] { value });
                    return true;
                }
            }
            if (zero == null) return false;
            result = Invoke(zero, target, null);
            return true;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendMessage(GameObject[] targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    object unused;
                    if (c is MonoBehaviour && !c.m_destroyed && TryCall(c, name, value, out unused)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver && targets.Length > 0)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Sends OnLevelWasLoaded(level) to every live, active behaviour.</summary>
        internal static void SendLevelLoaded(int level)
        {
            foreach (GameObject go in LiveObjects())
                if (go.activeInHierarchy && !go.m_destroyed)
                    foreach (Component c in go.m_components.ToArray())
                    {
                        object unused;
                        if (c is MonoBehaviour && !c.m_destroyed) TryCall(c, "OnLevelWasLoaded", level, out unused);
                    }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static Coroutine[] CoroutinesOf(MonoBehaviour owner)
        {
            return s_coroutines.Where(c => c.m_owner == owner && !c.m_done).ToArray();
        }

        static void StopCoroutinesOf(MonoBehaviour owner) { foreach (Coroutine c in CoroutinesOf(owner)) StopCoroutine(c); }

        internal static void StopCoroutine(Coroutine co)
        {
            co.m_done = true;
            if (co.m_nested != null) StopCoroutine(co.m_nested);
        }

        /// <summary>Advances the enumerator to its next yield and records what it waits for.</summary>
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                bool more;
                try { more = co.m_routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); StopCoroutine(co); return; }
                if (co.m_done) return;
                if (!more) { Finish(co); return; }
                object y = co.m_routine.Current;
                co.m_wait = y;
                co.m_waitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.m_due = Time.time + ((WaitForSeconds)y).m_Seconds;
                else if (y is WaitForSecondsRealtime) co.m_due = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).waitTime;
                else if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    var child = new Coroutine(co.m_owner, (IEnumerator)y);
                    s_coroutines.Add(child);
                    Step(child);
                    if (child.m_done) continue;
                    co.m_nested = child;
                    Wait(co, child);
                }
                else if (y is Coroutine)
                {
                    if (((Coroutine)y).m_done) continue;
                    Wait(co, (Coroutine)y);
                }
                return;
            }
        }

        static void Wait(Coroutine co, Coroutine child)
        {
            co.m_wait = child;
            if (child.m_waiters == null) child.m_waiters = new List<Coroutine>();
            child.m_waiters.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            if (co.m_waiters == null) return;
            foreach (Coroutine w in co.m_waiters)
                if (!w.m_done && w.m_wait == co)
                {
                    w.m_nested = null;
                    Step(w);
                }
        }

        static void RunCoroutines(bool endOfFrame, bool fixedStep = false)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed) { StopCoroutine(co); continue; }
                object w = co.m_wait;
                if (w is Coroutine || (w is WaitForEndOfFrame) != endOfFrame || (w is WaitForFixedUpdate) != fixedStep) continue;
                if (endOfFrame || fixedStep) { Step(co); continue; }
                if (co.m_waitFrame >= Time.frameCount) continue;
                if (w is WaitForSeconds && Time.time < co.m_due) continue;
                if (w is WaitForSecondsRealtime && Time.realtimeSinceStartup < co.m_due) continue;
                if (w is CustomYieldInstruction && !(w is WaitForSecondsRealtime))
                {
                    bool keep;
                    try { keep = ((CustomYieldInstruction)w).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); StopCoroutine(co); continue; }
                    if (keep) continue;
                }
                Step(co);
            }
        }
    }
}
