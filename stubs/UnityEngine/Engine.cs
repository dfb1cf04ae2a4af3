// Stand-in for the Unity engine's player loop: frames (Start, Update, coroutines, end of frame, deferred
// destroys), what coroutines wait on, Time and Input, and the deep copy behind Instantiate. Engine is the
// host's side: the example host calls RunFrame, PressKey and Reset where Unity would run its loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; }
    }

    /// <summary>
    /// Unlike Unity's class, this one does not implement IEnumerator. RunFrame only polls
    /// keepWaiting.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
    }

    public enum KeyCode { Escape }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static int frameCount;
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs one frame of the player loop and advances Time by deltaTime.</summary>
        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.down = pressed;
            pressed = new HashSet<KeyCode>();

            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Only Update is sent each frame. No LateUpdate or FixedUpdate is ever called, unlike
            // in Unity's loop.
            foreach (var behaviour in behaviours.ToArray())
                if (behaviour.live && behaviour.started) Send(behaviour, "Update");

            foreach (var coroutine in coroutines.ToArray())
            {
                object wait = coroutine.routine.Current;
                // Any other yielded value resumes one frame later, including a Coroutine returned
                // by a nested StartCoroutine. Unity would wait for that nested coroutine to
                // finish.
                bool ready = wait is AsyncOperation operation ? operation.isDone
                    : wait is CustomYieldInstruction custom ? !custom.keepWaiting
                    : !(wait is WaitForEndOfFrame) && coroutine.frame < frameCount;
                if (ready && coroutines.Contains(coroutine)) Step(coroutine);
            }
            foreach (var coroutine in coroutines.ToArray())
                if (coroutine.routine.Current is WaitForEndOfFrame && coroutines.Contains(coroutine)) Step(coroutine);

            foreach (var obj in pendingDestroys.ToArray()) DestroyNow(obj);
            pendingDestroys.Clear();
            Input.down = new HashSet<KeyCode>();
        }

        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        /// <summary>Forgets every object, coroutine, saved preference and the clock, as a new start of the game.</summary>
        public static void Reset()
        {
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            PlayerPrefs.values.Clear();
            Time.time = 0;
            frameCount = 0;
        }

        internal static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            coroutine.frame = frameCount;
            if (!more) coroutines.Remove(coroutine);
        }

        internal static void Refresh(GameObject gameObject)
        {
            foreach (var component in gameObject.components.ToArray())
                if (component is MonoBehaviour behaviour) Sync(behaviour);
            foreach (var child in gameObject.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Sync(MonoBehaviour behaviour)
        {
            if (behaviour.destroyed) return;
            if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            bool shouldLive = behaviour.gameObject.activeInHierarchy && behaviour.enabled && behaviour.awoken;
            if (shouldLive && !behaviour.live)
            {
                behaviour.live = true;
                Send(behaviour, "OnEnable");
            }
            else if (!shouldLive && behaviour.live)
            {
                behaviour.live = false;
                Send(behaviour, "OnDisable");
                if (!behaviour.gameObject.activeInHierarchy) coroutines.RemoveAll(c => c.owner == behaviour);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                gameObject.active = false;
                Refresh(gameObject);
                gameObject.transform.SetParent(null, false);
                // Live scripts of the object and its children got OnDisable from Refresh above,
                // but no OnDestroy is ever sent here, unlike in Unity.
                MarkDestroyed(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                // A MonoBehaviour destroyed on its own gets neither OnDisable nor OnDestroy here.
                // Unity sends both.
                if (component is MonoBehaviour behaviour) Forget(behaviour);
            }
            else obj.destroyed = true;
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach (var component in gameObject.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour behaviour) Forget(behaviour);
            }
            foreach (var child in gameObject.transform.children) MarkDestroyed(child.gameObject);
        }

        private static void Forget(MonoBehaviour behaviour)
        {
            behaviours.Remove(behaviour);
            coroutines.RemoveAll(c => c.owner == behaviour);
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                // A Start that returns IEnumerator is invoked but its iterator is dropped, so its
                // body never runs. Unity runs such a Start as a coroutine.
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    /// <summary>
    /// Instantiate's copy: every object and component of the hierarchy, with their public and [SerializeField]
    /// fields; references into the copied hierarchy point at the copies, serializable classes are copied whole.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject root = Build(source, null, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component component) CopyFields(component, pair.Value, typeof(Component), map);
            return root;
        }

        private static GameObject Build(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.active = parent != null && source.activeSelf;
            copy.transform.SetParent(parent, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components)
                if (!(component is Transform)) map[component] = copy.AddComponentInternal(component.GetType());
            foreach (var child in source.transform.children) Build(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(object source, object target, Type stopAt, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != stopAt && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic && !field.IsNotSerialized) || field.IsDefined(typeof(SerializeField), false);
                    if (serialized && !field.IsInitOnly) field.SetValue(target, Copy(field.GetValue(source), map));
                }
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                // Plain delegates are copied, and they are pointed at the copy when their target
                // was copied. Unity does not serialize plain C# delegates, so its clone keeps only
                // what the field initializer gives.
                case Delegate action:
                    return action.Target is Object target && map.TryGetValue(target, out Object newTarget)
                        ? Delegate.CreateDelegate(action.GetType(), newTarget, action.Method) : action;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            Type valueType = value.GetType();
            // Values of non-serializable classes and of System types not handled above, such as a
            // Dictionary, are shared by reference with the clone. Unity does not serialize these,
            // so its clone keeps only what the field initializer gives.
            if (valueType.IsValueType || value is string || !valueType.IsSerializable || valueType.FullName.StartsWith("System.")) return value;
            object copy = Activator.CreateInstance(valueType, true);
            CopyFields(value, copy, typeof(object), map);
            return copy;
        }
    }
}
