// Stand-in for the Unity engine, not Unity itself: the player loop in simulated fixed frames
// (Awake, OnEnable, Start, FixedUpdate, physics, Update, coroutines, then destruction),
// Instantiate's cloning and Destroy. The player and the tests drive it with Step and Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<BoxCollider> colliders = new List<BoxCollider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();

        private sealed class Messages
        {
            public MethodInfo awake, onEnable, start, update, fixedUpdate, onDestroy, onCollisionEnter;
        }

        private static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
        private static readonly Dictionary<Type, List<FieldInfo>> serializedFields = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>Empties the scene and the engine's state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var list in new IList[] { objects, colliders, bodies, behaviours, coroutines, destroys }) list.Clear();
            Time.frameCount = 0;
            Physics.candidatesFrame = -1;
            Input.Reset();
            PlayerPrefs.DeleteAll();
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; frames--) Step();
        }

        /// <summary>One frame, in Unity's order.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Input.NextFrame();
            var frame = behaviours.ToArray();

            foreach (var b in frame) {
                if (b.awoken && !b.started && IsLive(b)) {
                    b.started = true;
                    b.start?.Invoke();
                }
            }
            foreach (var b in frame) {
                if (b.fixedUpdate != null && b.started && IsLive(b)) b.fixedUpdate();
            }
            Physics.Step();
            foreach (var b in frame) {
                if (b.update != null && b.started && IsLive(b)) b.update();
            }
            foreach (var c in coroutines.ToArray()) {
                if (c.done || c.wait is Coroutine) continue;
                if (!IsLive(c.owner)) c.done = true;
                else if (Time.frameCount > c.waitFrame && Time.time >= c.resumeTime - 0.0001f) Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
            DestroyDue();
        }

        private static bool IsLive(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        internal static void Register(Component component)
        {
            switch (component) {
                case MonoBehaviour b:
                    var m = MessagesOf(b.GetType());
                    b.awake = m.awake?.CreateDelegate<Action>(b);
                    b.onEnable = m.onEnable?.CreateDelegate<Action>(b);
                    // Start is bound as an Action, so a Start that returns IEnumerator makes
                    // creating this delegate throw, whereas Unity runs such a Start as a
                    // coroutine.
                    b.start = m.start?.CreateDelegate<Action>(b);
                    b.update = m.update?.CreateDelegate<Action>(b);
                    b.fixedUpdate = m.fixedUpdate?.CreateDelegate<Action>(b);
                    b.onDestroy = m.onDestroy?.CreateDelegate<Action>(b);
                    // Only OnCollisionEnter(Collision) is found here, so one declared with no
                    // parameter is never called, unlike Unity, which also calls that form.
                    b.onCollisionEnter = m.onCollisionEnter?.CreateDelegate<Action<Collision>>(b);
                    behaviours.Add(b);
                    break;
                case BoxCollider c:
                    colliders.Add(c);
                    break;
                case Rigidbody r:
                    bodies.Add(r);
                    break;
            }
        }

        /// <summary>Message methods, public or not, in the type or its bases; found once per type.</summary>
        private static Messages MessagesOf(Type type)
        {
            if (messages.TryGetValue(type, out var found)) return found;

            MethodInfo Find(string name, params Type[] parameters)
            {
                for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType) {
                    var method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null);
                    if (method != null) return method;
                }
                return null;
            }

            return messages[type] = new Messages {
                awake = Find("Awake"), onEnable = Find("OnEnable"), start = Find("Start"), update = Find("Update"),
                fixedUpdate = Find("FixedUpdate"), onDestroy = Find("OnDestroy"), onCollisionEnter = Find("OnCollisionEnter", typeof(Collision))
            };
        }

        /// <summary>Awake at the first activation, then OnEnable.</summary>
        internal static void Enable(MonoBehaviour b)
        {
            if (!b.awoken) {
                b.awoken = true;
                b.awake?.Invoke();
            }
            b.onEnable?.Invoke();
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var component in go.components.ToArray()) {
                if (component is MonoBehaviour b) {
                    if (active) Enable(b);
                    else StopCoroutines(b);
                }
            }
            foreach (var child in go.transform.children.ToArray()) {
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // An inactive owner silently gets null here; Unity also returns null but logs an
            // error.
            if (!owner.gameObject.activeInHierarchy) return null;

            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        /// <summary>Runs to the next yield; a finished coroutine resumes the one that waits on it.</summary>
        private static void Resume(Coroutine c)
        {
            while (true) {
                if (!c.routine.MoveNext()) {
                    c.done = true;
                    var parent = c.parent;
                    if (parent != null && !parent.done && IsLive(parent.owner)) Resume(parent);
                    return;
                }
                if (c.done) return;

                var yielded = c.routine.Current;
                if (yielded is Coroutine child) {
                    if (child.done) continue;
                    child.parent = c;
                    c.wait = child;
                    return;
                }
                // Every yielded value other than a Coroutine waits until after Update of a later
                // frame, and WaitForSeconds adds its seconds; Unity resumes WaitForFixedUpdate and
                // WaitForEndOfFrame at other points of the frame.
                c.wait = yielded;
                c.waitFrame = Time.frameCount;
                c.resumeTime = Time.time + (yielded is WaitForSeconds w ? w.seconds : 0f);
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) {
                if (c.owner == (object)owner) c.done = true;
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null) destroys.Add((obj, Time.time + delay));
        }

        private static void DestroyDue()
        {
            bool any = false;
            foreach (var (obj, time) in destroys.ToArray()) {
                if (time > Time.time + 0.0001f) continue;
                destroys.Remove((obj, time));
                if (obj.destroyed) continue;
                any = true;
                if (obj is GameObject go) {
                    go.transform.parent?.children.Remove(go.transform);
                    DestroyTree(go);
                }
                else {
                    // A component destroyed on its own gets no OnDestroy call here, unlike Unity,
                    // which calls OnDestroy on a destroyed MonoBehaviour that was awake.
                    obj.destroyed = true;
                    if (obj is Component c) c.gameObject.components.Remove(c);
                }
            }
            if (!any) return;
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
            bodies.RemoveAll(o => o.destroyed);
        }

        private static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            foreach (var component in go.components) {
                component.destroyed = true;
                if (component is MonoBehaviour b && b.awoken) b.onDestroy?.Invoke();
            }
            foreach (var child in go.transform.children) DestroyTree(child.gameObject);
        }

        /// <summary>
        /// Instantiate: clones the hierarchy and its components' serialized fields; references into
        /// the original hierarchy point at the clone. The clone is active and gets Awake and OnEnable.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3? position = null, Quaternion? rotation = null)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map) {
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            }
            if (position.HasValue) {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            // The clone is activated even when the original is inactive, unlike Unity's
            // Instantiate, which keeps the original's active state.
            clone.SetActive(true);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = original.transform is RectTransform ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            copy.active = parent != null && original.active;
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.transform.SetParent(parent, false);
            map[original] = copy;
            map[original.transform] = copy.transform;

            foreach (var component in original.components) {
                if (component is Transform) continue;
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            foreach (var child in original.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(from.GetType())) field.SetValue(to, CloneValue(field.GetValue(from), map));
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value) {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Delegate call:
                    return call.Target is Object target && map.TryGetValue(target, out var mappedTarget) ? Delegate.CreateDelegate(call.GetType(), mappedTarget, call.Method) : call;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) listCopy.Add(CloneValue(item, map));
                    return listCopy;
            }
            var type = value.GetType();
            if (!type.IsClass || type == typeof(string) || !type.IsDefined(typeof(SerializableAttribute), false)) return value;

            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>Public fields and [SerializeField] ones, down to the engine's Component.</summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out var found)) return found;

            found = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
                foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    // Public readonly fields pass this test and are copied, whereas Unity does not
                    // serialize readonly fields.
                    if ((field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), false)) found.Add(field);
                }
            }
            return serializedFields[type] = found;
        }
    }
}
