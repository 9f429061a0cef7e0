// Stand-in for the Unity engine: the player loop, time, messages, destroying and cloning (plain, host-driven).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Engine
    {
        internal const float FixedStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static float time;
        private static int s_Frame;
        private static float s_FixedAccumulator;
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        internal sealed class PendingInvoke
        {
            internal MonoBehaviour target;
            internal string method;
            internal float due;
        }

        public static void Frame(float deltaTime)
        {
            s_Frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            bool playing = Application.isPlaying;
            RunStarts();
            if (playing)
            {
                s_FixedAccumulator += deltaTime;
                // Nothing caps the fixed steps run in one frame, so a long deltaTime runs all of
                // them (a 1 s frame runs 50 steps of 0.02 s), unlike Unity, which limits the time
                // caught up per frame by Time.maximumDeltaTime.
                while (s_FixedAccumulator >= FixedStep - 1e-5f)
                {
                    s_FixedAccumulator -= FixedStep;
                    Time.deltaTime = FixedStep;
                    foreach (MonoBehaviour mb in Running())
                    {
                        CallIfPresent(mb, "FixedUpdate");
                    }
                    Physics.FixedStep();
                }
                Time.deltaTime = deltaTime;
                Physics.MouseStep();
            }
            RunStarts();
            // LateUpdate is never called in this stub, unlike Unity, which calls it on each
            // running behaviour after every Update.
            foreach (MonoBehaviour mb in Running())
            {
                CallIfPresent(mb, "Update");
            }
            if (playing)
            {
                foreach (PendingInvoke inv in invokes.Where(i => i.due <= time + 1e-4f).ToList())
                {
                    invokes.Remove(inv);
                    if (Object.Alive(inv.target))
                    {
                        Call(inv.target, inv.method, null);
                    }
                }
                ResumeCoroutines(false);
                ResumeCoroutines(true);
            }
            foreach (KeyValuePair<Object, float> d in s_Destroys.Where(d => d.Value <= time + 1e-4f).ToList())
            {
                s_Destroys.Remove(d);
                if (Object.Alive(d.Key))
                {
                    DestroyNow(d.Key);
                }
            }
            Input.EndFrame();
        }

        public static void Run(float seconds, float deltaTime)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        public static void Reset()
        {
            DestroyAllObjects();
            invokes.Clear();
            s_Destroys.Clear();
            time = 0f;
            s_Frame = 0;
            s_FixedAccumulator = 0f;
            Time.deltaTime = 0f;
            Application.isPlaying = true;
            Input.ResetState();
            PlayerPrefs.ResetState();
            Physics.ResetState();
            SceneManagement.SceneManager.ResetState();
            Screen.ResetState();
            QualitySettings.ResetState();
            AudioListener.ResetState();
        }

        internal static void DestroyAllObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (Object.Alive(go) && go.transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
        }

        private static bool Gets(MonoBehaviour mb)
        {
            return Application.isPlaying || mb.GetType().IsDefined(typeof(ExecuteInEditMode), true);
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Enabled && mb.m_Started && !mb.m_Destroyed && Gets(mb))
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && Gets(mb) && go.activeInHierarchy)
                    {
                        if (!mb.m_Awoken)
                        {
                            Activated(mb);
                        }
                        if (mb.m_Enabled && !mb.m_Started)
                        {
                            mb.m_Started = true;
                            CallIfPresent(mb, "Start");
                        }
                    }
                }
            }
        }

        internal static IEnumerable<Behaviour> BehavioursIn(GameObject root)
        {
            List<Behaviour> list = new List<Behaviour>();
            Collect(root, list);
            return list;
        }

        // Runs a change to the hierarchy and gives the behaviours whose object became active or
        // inactive by it their Awake or their stop.
        internal static void ChangeActivity(GameObject root, Action change)
        {
            List<Behaviour> before = BehavioursIn(root).Where(b => b.gameObject.activeInHierarchy).ToList();
            change();
            foreach (Behaviour b in BehavioursIn(root))
            {
                bool now = b.gameObject.activeInHierarchy;
                if (now && !before.Contains(b))
                {
                    Activated(b);
                }
                else if (!now && before.Contains(b))
                {
                    Deactivated(b);
                }
            }
        }

        private static void Collect(GameObject go, List<Behaviour> list)
        {
            list.AddRange(go.m_Components.OfType<MonoBehaviour>());
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Collect(child.gameObject, list);
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                Activated(mb);
            }
        }

        /// <summary>
        /// Only Awake is sent here: this stub never calls OnEnable, unlike Unity, which calls it
        /// right after Awake and on each later activation of an enabled behaviour.
        /// </summary>
        internal static void Activated(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !Gets(mb) || mb.m_Destroyed)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallIfPresent(mb, "Awake");
            }
        }

        /// <summary>
        /// Only the coroutines are stopped: OnDisable is never called in this stub, unlike Unity,
        /// which calls it when an enabled behaviour's object goes inactive.
        /// </summary>
        internal static void Deactivated(Behaviour b)
        {
            if (!(b is MonoBehaviour mb))
            {
                return;
            }
            foreach (Coroutine co in mb.m_Coroutines.ToArray())
            {
                mb.StopCoroutine(co);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    DestroyComponent(c);
                }
                if (go.transform.m_Parent != null)
                {
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                }
                go.m_Destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component comp)
            {
                DestroyComponent(comp);
                comp.gameObject.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        /// <summary>
        /// No OnDestroy message is sent in this stub, unlike Unity, which calls OnDestroy on a
        /// destroyed behaviour that had been awoken.
        /// </summary>
        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                foreach (Coroutine co in mb.m_Coroutines.ToArray())
                {
                    mb.StopCoroutine(co);
                }
            }
            c.m_Destroyed = true;
        }

        private static MethodInfo Find(Type type, string method)
        {
            string key = type.FullName + "::" + method;
            if (!s_Methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == method && m.GetParameters().Length <= 1)
                        .OrderByDescending(m => m.GetParameters().Length)
                        .FirstOrDefault();
                }
                s_Methods[key] = found;
            }
            return found;
        }

        internal static void CallIfPresent(Behaviour b, string method)
        {
            Call(b, method, null);
        }

        internal static void Call(Behaviour b, string method, object arg)
        {
            MethodInfo m = Find(b.GetType(), method);
            if (m == null)
            {
                return;
            }
            try
            {
                // The return value is dropped, so a Start or other message declared as returning
                // IEnumerator only builds its iterator and runs none of its body, unlike Unity,
                // which runs such a Start as a coroutine.
                m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.m_Owner.StopCoroutine(co);
                    return;
                }
                co.m_YieldFrame = s_Frame;
                if (!more)
                {
                    co.m_Stack.Pop();
                    co.m_Wait = null;
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Owner.StopCoroutine(co);
                    }
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                if (y is WaitForSeconds w)
                {
                    co.m_WaitUntil = time + w.m_Seconds;
                }
                return;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    foreach (Coroutine co in mb.m_Coroutines.ToArray())
                    {
                        if (co.m_Done || !go.activeInHierarchy || mb.m_Destroyed)
                        {
                            continue;
                        }
                        bool ready;
                        if (co.m_Wait is WaitForEndOfFrame)
                        {
                            ready = endOfFrame;
                        }
                        else if (endOfFrame || co.m_YieldFrame >= s_Frame)
                        {
                            ready = false;
                        }
                        else if (co.m_Wait is WaitForSeconds)
                        {
                            ready = time >= co.m_WaitUntil - 1e-4f;
                        }
                        else if (co.m_Wait is Coroutine other)
                        {
                            ready = other.m_Done;
                        }
                        else
                        {
                            ready = true;
                        }
                        if (ready)
                        {
                            Step(co);
                        }
                    }
                }
            }
        }
    }

    internal static class Serializer
    {
        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        internal static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsValueType)
            {
                return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && CanSerialize(element);
            }
            return IsSerializableClass(t);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (all)
                    {
                        yield return f;
                    }
                    else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && CanSerialize(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void ApplyDefaults(object target)
        {
            if (!IsEngineType(target.GetType()))
            {
                Fill(target, 0);
            }
        }

        private static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        private static void Fill(object target, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string))
                    {
                        v = "";
                    }
                    else if (ft.IsArray)
                    {
                        v = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (ElementType(ft) != null || IsSerializableClass(ft))
                    {
                        v = New(ft);
                    }
                    f.SetValue(target, v);
                }
                if (v == null || IsEngineType(ft) && !ft.IsValueType)
                {
                    continue;
                }
                if (IsSerializableClass(ft))
                {
                    Fill(v, depth + 1);
                }
                else if (v is IList list && IsSerializableClass(ElementType(ft) ?? typeof(object)))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null)
                        {
                            list[i] = New(ElementType(ft));
                        }
                        Fill(list[i], depth + 1);
                    }
                }
            }
        }

        internal static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || depth > 10)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate)
            {
                return v;
            }
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(Copy(arr.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(Copy(item, map, depth + 1));
                }
                return copy;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = Copy(e.Value, map, depth + 1);
                }
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = New(t);
                CopyFields(v, copy, IsEngineType(t), map, depth + 1);
                return copy;
            }
            return v;
        }

        internal static void CopyFields(object from, object to, bool all, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType(), all))
            {
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object plain = original.InternalClone();
                plain.name = original.name + "(Clone)";
                return plain;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(srcRoot, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                bool engine = Serializer.IsEngineType(p.Key.GetType());
                Serializer.CopyFields(p.Key, p.Value, engine, map, 0);
                if (p.Key is Behaviour b)
                {
                    ((Behaviour)p.Value).m_Enabled = b.m_Enabled;
                }
                Serializer.ApplyDefaults(p.Value);
            }
            Transform src = srcRoot.transform;
            Transform t = root.transform;
            if (parent != null)
            {
                t.m_LocalPosition = src.m_LocalPosition;
                t.m_LocalRotation = src.m_LocalRotation;
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            else
            {
                t.m_LocalPosition = src.position;
                t.m_LocalRotation = src.rotation;
            }
            t.m_LocalScale = src.m_LocalScale;
            if (place)
            {
                t.position = position;
                t.rotation = rotation;
            }
            foreach (Behaviour b in Engine.BehavioursIn(root).ToList())
            {
                if (b.gameObject.activeInHierarchy)
                {
                    Engine.Activated(b);
                }
            }
            return map[original] as Object;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform);
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            src.transform.CopyInto(go.transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }
    }
}
