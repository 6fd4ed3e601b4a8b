// Stand-in for the Unity engine (not Unity itself): the object registry, activation and enable
// messages, SendMessage, coroutines and Invoke, the copy Instantiate makes, the frame loop and
// scene loading. The host drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> engineUpdated = new List<Component>();
        internal static int assetDepth;
        private static int _loadDepth;
        private static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static string pendingLoad;

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public float time, repeat;
        }

        // ---------------------------------------------------------------- registry and activation

        internal static bool IsLive(GameObject go) { return !go.isAsset && !go.destroyed; }

        internal static void ComponentAdded(Component c)
        {
            if (!IsLive(c.gameObject)) return;
            if (c is IEngineUpdated) engineUpdated.Add(c);
            if (!(c is MonoBehaviour mb)) return;
            mb.live = true;
            behaviours.Add(mb);
            if (!c.gameObject.activeInHierarchy) return;
            if (_loadDepth > 0) _pendingAwake.Add(mb);
            else AwakeAndEnable(mb);
        }

        private static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallMethod(mb, "Awake", null, true);
            }
            if (!mb.destroyed && mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                CallMethod(mb, "OnEnable", null, true);
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            CallMethod(mb, "OnDisable", null, true);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.live || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) AwakeAndEnable(mb);
            else Disable(mb);
        }

        /// <summary>Runs a change to active flags or parents, then sends Awake/OnEnable or OnDisable to what changed.</summary>
        internal static void ChangeActivation(GameObject go, Action change)
        {
            if (!IsLive(go)) { change(); return; }
            Transform root = go.transform;
            var before = root.SelfAndDescendants().ToDictionary(t => t.gameObject, t => t.gameObject.activeInHierarchy);
            change();
            foreach (var entry in before)
            {
                GameObject g = entry.Key;
                bool now = g.activeInHierarchy;
                if (now == entry.Value) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now)
                    {
                        if (_loadDepth > 0 && !mb.awoken) _pendingAwake.Add(mb);
                        else AwakeAndEnable(mb);
                    }
                    else
                    {
                        Disable(mb);
                        StopCoroutines(mb, null);
                    }
                }
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float time)
        {
            if (obj is GameObject go && go.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // A Transform given here falls to the last branch and is only flagged destroyed,
            // keeping its object and components; Unity refuses to destroy a Transform and logs an
            // error.
            if (obj is GameObject go)
            {
                var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                var mbs = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour mb in mbs) Disable(mb);
                foreach (MonoBehaviour mb in mbs) if (mb.awoken && !mb.destroyed) CallMethod(mb, "OnDestroy", null, true);
                go.transform.SetParentRaw(null);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
                behaviours.RemoveAll(b => b.destroyed);
                engineUpdated.RemoveAll(c => c.destroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) CallMethod(mb, "OnDestroy", null, true);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                engineUpdated.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void ProcessDestroys()
        {
            while (true)
            {
                var due = _pendingDestroy.FirstOrDefault(p => p.Value <= Time.time);
                if (due.Key is null) return;
                _pendingDestroy.Remove(due);
                DestroyNow(due.Key);
            }
        }

        // ---------------------------------------------------------------- messages

        private static readonly Dictionary<string, MethodInfo[]> _methodCache = new Dictionary<string, MethodInfo[]>();

        /// <summary>Methods of that name on the most derived class that declares any, at any visibility.</summary>
        private static MethodInfo[] FindMethods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            if (_methodCache.TryGetValue(key, out MethodInfo[] found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                if (declared.Length > 0) { found = declared; break; }
            }
            _methodCache[key] = found;
            return found;
        }

        private static MethodInfo Pick(MethodInfo[] methods, object[] args)
        {
            if (args != null && args.Length == 1)
            {
                foreach (MethodInfo m in methods)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (args[0] == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(args[0]))) return m;
                }
            }
            return methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        internal static bool HasMethod(MonoBehaviour mb, string name, object[] args)
        {
            return Pick(FindMethods(mb.GetType(), name), args) != null;
        }

        /// <summary>Calls a script method by name; an exception is logged and the frame goes on.
        /// With startCoroutine, a method returning IEnumerator is started as a coroutine.</summary>
        internal static object CallMethod(MonoBehaviour mb, string name, object[] args, bool startCoroutine)
        {
            MethodInfo m = Pick(FindMethods(mb.GetType(), name), args);
            if (m == null) return null;
            object result = null;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            if (startCoroutine && result is IEnumerator routine) StartCoroutine(mb, routine, null);
            return result;
        }

        internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
        {
            if (!IsLive(go) || !go.activeInHierarchy) return;
            object[] args = hasArg ? new[] { arg } : null;
            var targets = broadcast ? go.transform.SelfAndDescendants().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList()
                                    : new List<GameObject> { go };
            int received = 0;
            foreach (GameObject g in targets)
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed || !HasMethod(mb, name, args)) continue;
                    received++;
                    CallMethod(mb, name, args, true);
                }
            }
            if (received == 0 && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        // ---------------------------------------------------------------- coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { co.stack.Push(nested); continue; }
                co.waiting = y;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                else co.resumeFrame = Time.frameCount + 1;
                return;
            }
            Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            _coroutines.Remove(co);
        }

        private static bool IsDue(Coroutine co, bool endOfFrame)
        {
            object w = co.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime;
            if (w is Coroutine other) return other.done;
            if (w is WWW www) return www.isDone;
            return Time.frameCount >= co.resumeFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (IsDue(co, endOfFrame)) Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.owner == owner && (methodName == null || co.methodName == methodName)) Finish(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            _invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        }

        /// <summary>Invokes run on disabled behaviours too, never on destroyed ones.</summary>
        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in _invokes.OrderBy(i => i.time).ToArray())
            {
                if (!_invokes.Contains(entry)) continue;
                if (entry.owner.destroyed) { _invokes.Remove(entry); continue; }
                if (entry.time > Time.time) continue;
                if (entry.repeat > 0f) entry.time += entry.repeat;
                else _invokes.Remove(entry);
                // A name with no matching method is skipped without a message; Unity logs that the
                // invoked method couldn't be called.
                CallMethod(entry.owner, entry.name, null, true);
            }
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Anything that is not a GameObject or one of its components becomes a shallow
                // field copy that keeps its name; Unity copies the object and appends (Clone) to
                // its name.
                return (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            }
            var map = new Dictionary<Object, Object>();
            var created = new List<GameObject>();
            GameObject copy = CopyHierarchy(source, null, map, created);
            copy.name = source.name + "(Clone)";
            copy.transform.localPos = position ?? source.transform.position;
            copy.transform.localRot = rotation ?? source.transform.rotation;
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is MonoBehaviour src) CopySerialized(src, pair.Value, map, 0);
                else if (pair.Key is Component c && !(c is Transform)) ((Component)pair.Value).CopySettingsFrom(c);
            }
            foreach (GameObject g in created)
            {
                objects.Add(g);
                foreach (Component c in g.components) FillSerializedDefaults(c);
            }
            foreach (GameObject g in created)
            {
                foreach (Component c in g.components.ToArray()) ComponentAdded(c);
            }
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var go = new GameObject(src.name, true) { isAsset = false, tag = src.tag, layer = src.layer, selfActive = src.selfActive };
            map[src] = go;
            map[src.transform] = go.transform;
            created.Add(go);
            go.transform.localPos = src.transform.localPos;
            go.transform.localRot = src.transform.localRot;
            go.transform.localScl = src.transform.localScl;
            go.transform.SetParentRaw(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                CopyHierarchy(child.gameObject, go.transform, map, created);
            }
            return go;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializable(f.FieldType, true)) yield return f;
                }
            }
        }

        private static bool IsPlainSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Namespace == "UnityEngine";
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                   && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? string.Empty).StartsWith("System");
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsPlainSerializable(t.GetElementType());
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsPlainSerializable(t.GetGenericArguments()[0]);
            return IsPlainSerializable(t);
        }

        private static void CopySerialized(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            Type stop = src is MonoBehaviour ? typeof(MonoBehaviour) : typeof(object);
            foreach (FieldInfo f in SerializedFields(src.GetType(), stop))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        private static object CloneValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object uo)
            {
                if (uo.destroyed) return null;
                return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            }
            if (type.IsArray)
            {
                var src = (Array)value;
                Type elem = type.GetElementType();
                Array arr = Array.CreateInstance(elem, src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CloneValue(src.GetValue(i), elem, map, depth), i);
                return arr;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                Type elem = type.GetGenericArguments()[0];
                foreach (object item in list) copy.Add(CloneValue(item, elem, map, depth));
                return copy;
            }
            if (type.IsClass && type != typeof(string))
            {
                if (depth > 7) return null;
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopySerialized(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        /// <summary>As Unity's serializer does for a new script: null strings become "", null arrays
        /// and lists empty ones, and serializable classes get an instance.</summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (!(target is MonoBehaviour) && depth == 0) return;
            Type stop = target is MonoBehaviour ? typeof(MonoBehaviour) : typeof(object);
            foreach (FieldInfo f in SerializedFields(target.GetType(), stop))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(target, string.Empty);
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && depth < 7)
                {
                    object inst = Activator.CreateInstance(t, true);
                    FillSerializedDefaults(inst, depth + 1);
                    f.SetValue(target, inst);
                }
            }
        }

        // ---------------------------------------------------------------- frame loop and scenes

        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            // As in Unity, Start comes before the physics step and the mouse events of the frame.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || mb.destroyed || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                CallMethod(mb, "Start", null, true);
            }
            // One physics step per rendered frame and no FixedUpdate message; Unity runs
            // FixedUpdate on a fixed timestep, zero or several times a frame.
            Physics.Step();
            DispatchMouseDown();
            CallOnActive("Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (Component c in engineUpdated.ToArray())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy) ((IEngineUpdated)c).EngineUpdate();
            }
            CallOnActive("LateUpdate");
            // OnGUI runs once a frame here; Unity calls it once per GUI event, with at least a
            // Layout and a Repaint pass each frame.
            CallOnActive("OnGUI");
            GUILayout.pressed = null;
            RunCoroutines(true);
            ProcessDestroys();
            if (pendingLoad != null)
            {
                string scene = pendingLoad;
                pendingLoad = null;
                LoadScene(scene);
            }
        }

        private static void CallOnActive(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMethod(mb, message, null, false);
            }
        }

        internal static void CallOnAll(string message, object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) CallMethod(mb, message, args, false);
            }
        }

        /// <summary>OnMouseDown goes to the GUITexture under the mouse, else to the collider under it.</summary>
        private static void DispatchMouseDown()
        {
            // Only OnMouseDown for the left button is dispatched; Unity also sends OnMouseUp,
            // OnMouseDrag, OnMouseEnter, OnMouseOver and OnMouseExit.
            if (!Input.GetMouseButtonDown(0) || Camera.main == null) return;
            GameObject target = null;
            GUILayer layer = Camera.main.GetComponent<GUILayer>();
            GUIElement element = layer != null ? layer.HitTest(Input.mousePosition) : null;
            if (element != null) target = element.gameObject;
            else if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, Mathf.Infinity, ~(1 << 2)))
            {
                target = hit.collider.gameObject;
            }
            if (target != null) target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Runs a builder with Awake held back until every object it makes exists, as a scene file loads.</summary>
        internal static void Build(Action build)
        {
            _loadDepth++;
            try { build(); }
            finally
            {
                _loadDepth--;
                if (_loadDepth == 0)
                {
                    // An object deactivated by an earlier Awake wakes only when it is activated.
                    MonoBehaviour[] pending = _pendingAwake.ToArray();
                    _pendingAwake.Clear();
                    foreach (MonoBehaviour mb in pending) if (mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
                }
            }
        }

        internal static void LoadScene(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToArray()) DestroyNow(go);
            Application.SetLoaded(index, name);
            Time.timeSinceLevelLoad = 0f;
            Build(scenes[index].Value);
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            engineUpdated.Clear();
            _pendingAwake.Clear();
            _pendingDestroy.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            scenes.Clear();
            pendingLoad = null;
        }
    }

    /// <summary>Engine components that advance once a frame (animations, particles).</summary>
    internal interface IEngineUpdated
    {
        void EngineUpdate();
    }
}
