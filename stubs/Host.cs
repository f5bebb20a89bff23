// Stand-in for the Unity engine: the host side that a player's scene would be loaded and played
// by. The example and the tests build a scene in code, make prefab assets, load the scene, play
// frames and set input through it. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool playing;

        /// <summary>When false, log lines are still reported to Application.logMessageReceived but not printed.</summary>
        public static bool printLog = true;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
            public int lastFrame;
        }

        /// <summary>Clears the scene and every piece of engine state, and sets the frame step.</summary>
        public static void NewScene(float frameStep = 1f / 60f)
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            pendingDestroys.Clear();
            routines.Clear();
            contacts.Clear();
            playing = false;
            Application.isPlaying = false;
            Time.time = 0f;
            Time.frameCount = 0;
            Time.deltaTime = frameStep;
            Input.held.Clear();
            Input.heldLastFrame.Clear();
            Input.axes.Clear();
            Input.mousePosition = Vector3.zero;
            GUI.click = null;
            RenderSettings.skybox = null;
        }

        /// <summary>A prefab asset: never in the scene, never played, only instantiated.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        /// <summary>
        /// Loads the built scene: the [RuntimeInitializeOnLoadMethod] methods run, then Awake and
        /// OnEnable of every active object, then the after-load methods.
        /// </summary>
        public static void Load()
        {
            playing = true;
            Application.isPlaying = true;
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            Wake(objects.ToList());
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>
        /// Only the BeforeSceneLoad and AfterSceneLoad passes run, so a method marked for any other
        /// load type never runs here, although Unity runs such methods at their own points during
        /// startup.
        /// </summary>
        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !assembly.GetReferencedAssemblies().Any(a => a.Name == "UnityEngine")) continue;
                foreach (Type type in assembly.GetTypes())
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when)
                            Call(m, null, null);
            }
        }

        /// <summary>Plays one frame.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> scripts = ActiveScripts();
            foreach (MonoBehaviour s in scripts)
                if (Runs(s) && !s.started)
                {
                    s.started = true;
                    Send(s, "Start", null);
                }
            // Among the per-frame messages, frames send only Start, Update and OnGUI; FixedUpdate
            // and LateUpdate, which Unity sends, are never called.
            foreach (MonoBehaviour s in scripts)
                if (Runs(s) && s.started) Send(s, "Update", null);
            foreach (Component c in ActiveObjects().SelectMany(g => g.components).ToList())
                if (!c.destroyed && c.gameObject.activeInHierarchy) c.EngineUpdate();
            RunRoutines();
            SendTriggers();
            foreach (MonoBehaviour s in ActiveScripts())
                if (Runs(s)) Send(s, "OnGUI", null);
            GUI.click = null;
            foreach (var pending in pendingDestroys.Where(p => p.time <= Time.time + 1e-4f).ToList())
            {
                pendingDestroys.Remove(pending);
                DestroyNow(pending.target);
            }
            Input.heldLastFrame.Clear();
            Input.heldLastFrame.UnionWith(Input.held);
        }

        /// <summary>Plays frames for the given number of seconds.</summary>
        public static void Play(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Key(KeyCode key, bool held)
        {
            if (held) Input.held.Add(key); else Input.held.Remove(key);
        }
        public static void Axis(string axisName, float value) => Input.axes[axisName] = value;
        public static void Mouse(Vector2 position) => Input.mousePosition = position;
        /// <summary>A click at a GUI position (from the top left), seen by the next frame's OnGUI.</summary>
        public static void Click(Vector2 position) => GUI.click = position;
        public static void SetValue(InputAction action, float value) => action.value = value;

        static bool Runs(MonoBehaviour s) => !s.destroyed && s.enabled && s.gameObject.activeInHierarchy;

        static IEnumerable<GameObject> ActiveObjects() => objects.Where(g => !g.transform.root.gameObject.isAsset && g.activeInHierarchy);

        static List<MonoBehaviour> ActiveScripts() => ActiveObjects()
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static IEnumerable<Collider> ActiveColliders() => ActiveObjects()
            .SelectMany(g => g.components.OfType<Collider>()).Where(c => !c.destroyed && c.enabled && c.HasShape);

        internal static GameObject FindGameObject(Func<GameObject, bool> match) => ActiveObjects().FirstOrDefault(match);

        internal static T FindObjectOfType<T>() where T : Object => ActiveObjects()
            .SelectMany(g => g.components).OfType<T>().FirstOrDefault(c => !c.destroyed);

        /// <summary>Awake then OnEnable for each script of the active objects that has not woken yet.</summary>
        static void Wake(IEnumerable<GameObject> gameObjects)
        {
            foreach (GameObject g in gameObjects)
            {
                if (g.destroyed || g.transform.root.gameObject.isAsset || !g.activeInHierarchy) continue;
                foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList())
                    if (!s.awoken && !s.destroyed) WakeScript(s);
            }
        }

        static void WakeScript(MonoBehaviour s)
        {
            s.awoken = true;
            Serializer.Fill(s);
            Send(s, "Awake", null);
            if (s.enabled && !s.destroyed) Send(s, "OnEnable", null);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour s)
            {
                Serializer.Fill(s);
                if (playing && !c.gameObject.transform.root.gameObject.isAsset && c.gameObject.activeInHierarchy) WakeScript(s);
            }
        }

        internal static void Activated(GameObject g)
        {
            if (!playing) return;
            List<GameObject> hierarchy = new List<GameObject>();
            Collect(g.transform, hierarchy);
            foreach (GameObject h in hierarchy)
                foreach (MonoBehaviour s in h.components.OfType<MonoBehaviour>().ToList())
                    if (!s.destroyed && h.activeInHierarchy)
                    {
                        if (!s.awoken) WakeScript(s);
                        else if (s.enabled) Send(s, "OnEnable", null);
                    }
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children) Collect(child, into);
        }

        static void Send(MonoBehaviour target, string message, object argument)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m != null) Call(m, target, argument == null ? null : new[] { argument });
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            return messages[(type, message)] = found;
        }

        /// <summary>A script's exception is logged and play goes on, as in the engine.</summary>
        static void Call(MethodInfo m, object target, object[] arguments)
        {
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : arguments);
                if (result is IEnumerator routine && target is MonoBehaviour owner) StartCoroutine(owner, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
            return new Coroutine();
        }

        static bool Step(Routine r)
        {
            r.lastFrame = Time.frameCount;
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            // Only WaitForSeconds delays a routine. Anything else that is yielded, including a
            // Coroutine or WaitForEndOfFrame, resumes the routine on the next frame, while Unity
            // waits for the yielded coroutine to finish or for the end of the frame.
            r.resumeAt = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            return true;
        }

        static void RunRoutines()
        {
            foreach (Routine r in routines.ToList())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (r.lastFrame < Time.frameCount && Time.time + 1e-4f >= r.resumeAt && !Step(r)) routines.Remove(r);
            }
        }

        /// <summary>OnTriggerEnter to both objects when two colliders, one a trigger, start to overlap, OnTriggerStay on each
        /// later frame of the overlap, and OnTriggerExit when it ends.</summary>
        static void SendTriggers()
        {
            List<Collider> colliders = ActiveColliders().ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Pairs need no Rigidbody here, whereas in Unity's 3D physics a trigger event
                    // needs a Rigidbody on at least one of the two objects. Two colliders on the
                    // same object never pair.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            foreach ((Collider a, Collider b) in contacts.Where(p => !now.Contains(p)).ToList())
            {
                SendToObject(a.gameObject, b, "OnTriggerExit");
                SendToObject(b.gameObject, a, "OnTriggerExit");
            }
            foreach ((Collider a, Collider b) in now)
            {
                string message = contacts.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                SendToObject(a.gameObject, b, message);
                SendToObject(b.gameObject, a, message);
            }
            contacts = now;
        }

        static void SendToObject(GameObject g, Collider other, string message)
        {
            foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList())
                if (!s.destroyed && !other.destroyed) Send(s, message, other);
        }

        internal static void ScheduleDestroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        internal static void DestroyNow(Object target)
        {
            // Destroying sends neither OnDisable nor OnDestroy to the scripts it removes; Unity
            // sends both.
            if (target is null || target.destroyed) return;
            if (target is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                foreach (Component c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            else if (target is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            target.destroyed = true;
        }

        internal static Transform ObjectTransform(Object o) => o is GameObject g ? g.transform : ((Component)o).transform;

        /// <summary>
        /// Copies the hierarchy with its components and their serialized fields. With worldPose the
        /// copy is placed at position and rotation in the world, else at the original's local pose
        /// under parent.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent, Vector3 position, Quaternion rotation, bool worldPose) where T : Object
        {
            GameObject source = ObjectTransform(original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Shell(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) Serializer.CopyComponent(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (worldPose)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            if (playing) Wake(map.Values.OfType<GameObject>().ToList());
            return (T)map[original];
        }

        static GameObject Shell(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component added = (Component)Activator.CreateInstance(c.GetType(), true);
                added.gameObject = copy;
                copy.components.Add(added);
                map[c] = added;
            }
            foreach (Transform child in source.transform.children)
                Shell(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }
}
