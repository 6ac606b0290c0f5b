// Stand-in for the Unity engine (not Unity's code): the frame loop that a host drives, messages,
// coroutines, deferred destruction, cloning, time, input and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: Step runs one frame, Reset ends the scene.
    /// </summary>
    public static class Engine
    {
        public const float step = 0.05f;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        private static GameObject mouseTarget;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            foreach (var o in objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            mouseTarget = null;
            Time.Reset();
            Input.Reset();
            Application.quitRequested = false;
        }

        /// <summary>
        /// A frame here sends behaviours only Start and Update, besides mouse messages; Unity also
        /// runs FixedUpdate and LateUpdate passes, which this loop never sends.
        /// </summary>
        public static void Step()
        {
            Time.Advance();
            SendMouseEvents();
            foreach (var b in behaviours.ToList())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in behaviours.ToList())
            {
                if (b.started && Runs(b))
                {
                    Send(b, "Update");
                }
            }
            foreach (var c in coroutines.Where(c => c.wait is WaitForSeconds wait && Time.time - c.waitStart > wait.seconds || c.wait == null).ToList())
            {
                Resume(c);
            }
            foreach (var c in coroutines.Where(c => c.wait is WaitForEndOfFrame).ToList())
            {
                Resume(c);
            }
            foreach (var o in toDestroy.ToList())
            {
                DestroyNow(o);
            }
            toDestroy.Clear();
            Input.EndFrame();
        }

        private static bool Runs(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// The collider under the mouse gets OnMouseOver; the left button's press sends OnMouseDown
        /// to it, then OnMouseDrag while held and OnMouseUp on release go to that same object.
        /// </summary>
        private static void SendMouseEvents()
        {
            // Only the left button is tracked, and OnMouseEnter, OnMouseExit and OnMouseUpAsButton
            // are never sent, unlike Unity.
            var camera = Camera.main;
            RaycastHit hit;
            GameObject under = camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit) ? hit.collider.gameObject : null;
            if (under != null)
            {
                SendToAll(under, "OnMouseOver");
            }
            if (Input.GetMouseButtonDown(0) && under != null)
            {
                mouseTarget = under;
                SendToAll(under, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && mouseTarget != null)
            {
                SendToAll(mouseTarget, "OnMouseDrag");
            }
            if (!Input.GetMouseButton(0) && mouseTarget != null)
            {
                SendToAll(mouseTarget, "OnMouseUp");
                mouseTarget = null;
            }
        }

        private static void SendToAll(GameObject target, string message)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, message);
            }
        }

        /// <summary>
        /// Calls the most derived method of that name, public or private; an exception is logged
        /// and the frame goes on.
        /// </summary>
        private static void Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        /// <summary>
        /// Runs the routine up to its next yield; it ends with its object's destruction or
        /// deactivation.
        /// </summary>
        private static void Resume(Coroutine c)
        {
            bool goesOn = false;
            if (!c.owner.destroyed && c.owner.gameObject.activeInHierarchy)
            {
                try
                {
                    goesOn = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (!goesOn)
            {
                coroutines.Remove(c);
                return;
            }
            c.wait = c.routine.Current;
            c.waitStart = Time.time;
        }

        /// <summary>
        /// No OnDisable or OnDestroy is sent when an object or component goes, unlike Unity, which
        /// calls OnDestroy on destroyed MonoBehaviours.
        /// </summary>
        private static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                go.transform.Attach(null);
                go.components.ToList().ForEach(DestroyNow);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as MonoBehaviour);
            }
            o.destroyed = true;
        }

        internal static Component Attach(GameObject go, Component component)
        {
            component.gameObject = go;
            go.components.Add(component);
            if (component is MonoBehaviour b)
            {
                behaviours.Add(b);
            }
            FillDefaults(component);
            return component;
        }

        /// <summary>
        /// Clones the hierarchy with each component's serialized fields; references inside the
        /// original point at their copies.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                    FillDefaults(pair.Value);
                }
            }
            if (parent == null)
            {
                copy.transform.localPosition = original.transform.position;
                copy.transform.localRotation = original.transform.rotation;
            }
            copy.transform.Attach(parent);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                if (added is MonoBehaviour b)
                {
                    behaviours.Add(b);
                }
                map[component] = added;
            }
            foreach (Transform child in original.transform)
            {
                CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            }
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null || type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                var element = type.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                }
                return copy;
            }
            var result = Activator.CreateInstance(type);
            if (value is IList list)
            {
                foreach (var item in list)
                {
                    ((IList)result).Add(CopyValue(item, type.GetGenericArguments()[0], map));
                }
                return result;
            }
            CopyFields(value, result, map);
            return result;
        }

        /// <summary>
        /// Leaves no null serialized field: empty arrays, lists and strings, new serializable class
        /// instances, as Unity's serializer does.
        /// </summary>
        private static void FillDefaults(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                object value = f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0)
                    : f.FieldType == typeof(string) ? "" : Activator.CreateInstance(f.FieldType);
                FillDefaults(value);
                f.SetValue(target, value);
            }
        }
    }

    public static class Time
    {
        private static int frames;

        public static float time { get { return frames * Engine.step; } }
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// Fixed at the step here, unlike Unity, where deltaTime is each frame's measured length.
        /// </summary>
        public static float deltaTime { get { return Engine.step; } }
        // Nothing pauses here, so real time runs with game time.
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance()
        {
            frames++;
        }

        internal static void Reset()
        {
            frames = 0;
        }
    }

    /// <summary>
    /// Keys, buttons, the mouse and the wheel are set by the host before a frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> keys = new HashSet<string>();
        private static bool[] buttons = new bool[3];
        private static bool[] lastButtons = new bool[3];
        private static Vector3 lastMousePosition;
        private static float scroll;

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(string key, bool down)
        {
            if (key.StartsWith("mouse"))
            {
                buttons[int.Parse(key.Substring(5))] = down;
            }
            else if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void Scroll(float value)
        {
            scroll = value;
        }

        public static bool GetKey(string name)
        {
            return keys.Contains(name);
        }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        internal static bool GetMouseButtonDown(int button)
        {
            return buttons[button] && !lastButtons[button];
        }

        public static float GetAxis(string axisName)
        {
            // Keyboard axes jump straight to -1, 0 or 1, and the mouse axes are raw
            // screen-position deltas; Unity's default input settings smooth keyboard axes and
            // scale mouse motion by a sensitivity.
            switch (axisName)
            {
                case "Horizontal": return Keys("a", "d");
                case "Vertical": return Keys("s", "w");
                case "Diagonal": return Keys("q", "e");
                case "Mouse X": return mousePosition.x - lastMousePosition.x;
                case "Mouse Y": return mousePosition.y - lastMousePosition.y;
                case "Mouse ScrollWheel": return scroll;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not set up.");
        }

        private static float Keys(string negative, string positive)
        {
            return (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
        }

        internal static void EndFrame()
        {
            lastButtons = (bool[])buttons.Clone();
            lastMousePosition = mousePosition;
            scroll = 0;
        }

        internal static void Reset()
        {
            keys.Clear();
            buttons = new bool[3];
            lastButtons = new bool[3];
            mousePosition = lastMousePosition = Vector3.zero;
            scroll = 0;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit; the host's loop ends on it.
        /// </summary>
        public static bool quitRequested;

        public static void Quit()
        {
            // Only sets the flag, and frames run until the host stops calling Step, whereas
            // Unity's Quit closes a built player.
            quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
        }
    }
}
