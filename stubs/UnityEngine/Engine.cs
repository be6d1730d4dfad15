// Stand-in for the Unity engine's player loop: it keeps the live objects, calls the lifecycle methods by
// name (Awake, OnEnable, Start, FixedUpdate once a frame, Update, LateUpdate, OnDisable, OnDestroy) as
// Unity does, runs coroutines and Invoke, destroys objects at the end of the frame and loads scenes that
// the host describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const float FrameStep = 1f / 30f;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Pending> s_invokes = new List<Pending>();
        static readonly List<Pending> s_destroys = new List<Pending>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int s_building;      // while > 0, added components wait for the build to wake them
        internal static bool s_inFrame;
        internal static string s_pendingScene;
        internal static AsyncOperation s_pendingSceneOp;

        class Pending { public Object target; public string method; public float due; public float repeat; public int frame; }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && !go.transform.root.gameObject.m_asset) yield return go;
        }
        internal static IEnumerable<MonoBehaviour> Behaviours() { return s_behaviours.ToArray(); }

        // ---- components and lifecycle ----

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) go.AddComponent(t);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.m_components.Add(c);
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_building > 0 || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            Wake(b);
        }

        internal static void Wake(Behaviour b)
        {
            if (b.m_destroyed) return;
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
            }
            if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_onEnabled = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Call(b, "OnDisable");
            }
        }

        /// <summary>Going inactive or away also ends the coroutines; being disabled alone does not.</summary>
        static void SleepAndStop(Behaviour b)
        {
            Sleep(b);
            if (b is MonoBehaviour mb) StopCoroutines(mb, c => true);
        }

        internal static void WakeTree(GameObject root)
        {
            foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>(false)) Wake(b);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (s_building > 0) return;
            Behaviour[] all = go.GetComponentsInChildren<Behaviour>(true).Where(b => b.gameObject.activeInHierarchy == active).ToArray();
            foreach (Behaviour b in all)
            {
                if (active) Wake(b);
                else SleepAndStop(b);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_building > 0 || !b.gameObject.activeInHierarchy) return;
            if (b.m_enabled) Wake(b); else Sleep(b);
        }

        internal static void Destroy(Object obj, float t)
        {
            s_destroys.Add(new Pending { target = obj, due = Time.time + t, frame = Time.frameCount });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            // A Transform reaches the last branch and is only marked destroyed, with no error.
            // Unity refuses to destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                Behaviour[] all = go.GetComponentsInChildren<Behaviour>(true);
                foreach (Behaviour b in all) SleepAndStop(b);
                foreach (Behaviour b in all) if (b.m_awoken && !b.m_destroyed) Call(b, "OnDestroy");
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    foreach (Component c in t.gameObject.m_components) Remove(c);
                    t.gameObject.m_destroyed = true;
                    s_objects.Remove(t.gameObject);
                }
                if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    SleepAndStop(b);
                    if (b.m_awoken) Call(b, "OnDestroy");
                }
                Remove(c);
                c.gameObject.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void Remove(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour mb) { s_behaviours.Remove(mb); s_invokes.RemoveAll(p => p.target == (Object)mb); }
        }

        // ---- calls by name ----

        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (s_methods.TryGetValue((type, name + args), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            s_methods[(type, name + args)] = m;
            return m;
        }

        internal static object Invoke(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = (arg != null ? Method(target.GetType(), name, 1) : null) ?? Method(target.GetType(), name, 0) ?? Method(target.GetType(), name, 1);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static bool CallByName(MonoBehaviour target, string name, object arg)
        {
            bool found = Method(target.GetType(), name, 0) != null || Method(target.GetType(), name, 1) != null;
            if (!found) return false;
            object r = Invoke(target, name, arg);
            if (r is IEnumerator e) StartCoroutine(target, e, name);
            return true;
        }

        static void Call(Behaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name, 0);
            if (m == null) return;
            object r;
            try { r = m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            // Any lifecycle method that returns an IEnumerator becomes a coroutine here, including
            // Awake, OnEnable and Update. In Unity only Start may be a coroutine among these, and
            // the others log a script error.
            if (r is IEnumerator e2 && b is MonoBehaviour mb) StartCoroutine(mb, e2, name);
        }

        internal static void CallAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed) continue;
                MethodInfo m = Method(mb.GetType(), name, args.Length);
                if (m == null) continue;
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
            s_coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.m_owner == (Object)owner && which(co)) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
        }

        static void Resume(Coroutine co)
        {
            bool more;
            try { more = co.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.m_done) { Finish(co); return; }
            object y = co.m_routine.Current;
            co.m_yieldFrame = Time.frameCount;
            co.m_endOfFrame = y is WaitForEndOfFrame;
            float now = Time.time;
            switch (y)
            {
                case WaitForSeconds w: co.m_ready = () => Time.time >= now + w.m_Seconds; break;
                case CustomYieldInstruction c: co.m_ready = () => !c.keepWaiting; break;
                case Coroutine c: co.m_ready = () => c.m_done; break;
                case AsyncOperation op: co.m_ready = () => op.isDone; break;
                case IEnumerator nested:
                    Coroutine child = StartCoroutine(co.m_owner, nested, null);
                    co.m_ready = () => child == null || child.m_done;
                    break;
                // WaitForFixedUpdate lands here too, so it resumes after the next frame's Update,
                // like null. Unity resumes it right after the next FixedUpdate.
                default: co.m_ready = null; break;
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_invokes.Add(new Pending { target = target, method = method, due = Time.time + time, repeat = repeat, frame = Time.frameCount });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(p => p.target == (Object)target && (method == null || p.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Any(p => p.target == (Object)target && (method == null || p.method == method));
        }

        // ---- the frame ----

        internal static void Step()
        {
            Time.Advance();
            s_inFrame = true;
            try
            {
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (!mb.m_started && Running(mb)) { mb.m_started = true; Call(mb, "Start"); }
                // This is called once a frame whatever fixedDeltaTime holds. Unity calls
                // FixedUpdate once per elapsed fixed step, which can be zero or several times in
                // one frame.
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (mb.m_started && Running(mb)) Call(mb, "FixedUpdate");
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (mb.m_started && Running(mb)) Call(mb, "Update");
                foreach (Pending p in s_invokes.ToArray())
                {
                    if (Time.time < p.due || p.frame == Time.frameCount || !s_invokes.Contains(p)) continue;
                    if (p.repeat < 0) s_invokes.Remove(p); else p.due += Math.Max(p.repeat, FrameStep);
                    // A method that is not found is skipped silently, and a method with one
                    // parameter is called with null. Unity invokes only parameterless methods and
                    // logs an error when it cannot call the named one.
                    if (!p.target.m_destroyed) CallByName((MonoBehaviour)p.target, p.method, null);
                }
                foreach (Coroutine co in s_coroutines.ToArray())
                    if (!co.m_done && !co.m_endOfFrame && co.m_yieldFrame < Time.frameCount && (co.m_ready == null || co.m_ready()))
                        Resume(co);
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (mb.m_started && Running(mb)) Call(mb, "LateUpdate");
                foreach (Coroutine co in s_coroutines.ToArray())
                    if (!co.m_done && co.m_endOfFrame) Resume(co);
                foreach (Pending p in s_destroys.ToArray())
                    if (Time.time >= p.due) { s_destroys.Remove(p); DestroyNow(p.target); }
                if (s_pendingScene != null) LoadPendingScene();
            }
            finally
            {
                s_inFrame = false;
                Input.EndFrame();
            }
        }

        static bool Running(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_awoken && mb.m_enabled && mb.gameObject.activeInHierarchy;
        }

        // ---- scenes ----

        internal static void RequestScene(string name, AsyncOperation op)
        {
            s_pendingScene = name;
            s_pendingSceneOp = op;
            if (!s_inFrame && Host.Scenes == null) LoadPendingScene();
        }

        static void LoadPendingScene()
        {
            string name = s_pendingScene;
            AsyncOperation op = s_pendingSceneOp;
            s_pendingScene = null;
            s_pendingSceneOp = null;
            foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null && !g.m_keep).ToArray())
                DestroyNow(go);
            s_coroutines.RemoveAll(c => c.m_owner.m_destroyed);
            SceneManagement.SceneManager.SetActive(name);
            string[] roots = Host.Scenes == null ? null : Host.Scenes(name);
            if (roots == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because the host does not describe it");
            else Prefab.BuildScene(roots);
            if (op != null) op.Complete();
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_building++;
            GameObject copy;
            try
            {
                copy = CopyTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) Serialized.CopyFields(from, (Component)pair.Value, map);
                copy.transform.SetParent(parent, worldSpace);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { s_building--; }
            if (copy.activeInHierarchy) WakeTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_active = src.m_active;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax;
            }
            map[st] = t;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component n = CreateComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                map[c] = n;
            }
            foreach (Transform child in st.m_children)
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        // ---- reset between runs (tests) ----

        internal static void Clear()
        {
            foreach (GameObject go in s_objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear();
            s_pendingScene = null; s_pendingSceneOp = null; s_building = 0;
        }
    }
}
