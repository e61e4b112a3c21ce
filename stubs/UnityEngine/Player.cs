// The player loop that Unity runs and a host drives here: RunFrame runs one frame (Start,
// FixedUpdate, Update, coroutines, LateUpdate, end-of-frame coroutines, then destroys).
// Messages are found by name, private ones too, on every Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool inFrame;
        private static bool focused;

        public static bool IsQuitting { get; private set; }

        public static void RunFrame()
        {
            if (IsQuitting)
            {
                return;
            }
            inFrame = true;
            Time.frameCount++;
            if (!focused)
            {
                focused = true;
                // OnApplicationFocus is sent only once, with true, on the first frame, because
                // focus is never lost here. Unity sends it again each time the player gains or
                // loses focus, with true or false.
                foreach (Behaviour b in Behaviours())
                {
                    if (b.enableSent)
                    {
                        Send(b, "OnApplicationFocus", true);
                    }
                }
            }
            List<Behaviour> live = Behaviours();
            foreach (Behaviour b in live)
            {
                if (Runs(b) && !b.startSent)
                {
                    b.startSent = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, between Start and Update, whatever the
            // frame took. Unity runs it zero or more times a frame to keep a fixed timestep.
            SendStarted(live, "FixedUpdate");
            SendStarted(live, "Update");
            StepCoroutines(false);
            SendStarted(live, "LateUpdate");
            StepCoroutines(true);
            ProcessDestroys();
            inFrame = false;
        }

        // Application.Quit: OnApplicationQuit on every behaviour, then every object is destroyed
        // (OnDisable, OnDestroy) and the loop ends.
        internal static void Quit()
        {
            if (IsQuitting)
            {
                return;
            }
            IsQuitting = true;
            foreach (Behaviour b in Behaviours())
            {
                if (b.awakeSent)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    QueueDestroy(go);
                }
            }
            if (!inFrame)
            {
                ProcessDestroys();
            }
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static IEnumerable<T> FindLive<T>() where T : Object
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    yield return g;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found)
                    {
                        yield return found;
                    }
                }
            }
        }

        private static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in gameObjects)
            {
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        private static bool Runs(Behaviour b) => !b.destroyed && b.enableSent;

        private static void SendStarted(List<Behaviour> live, string message)
        {
            foreach (Behaviour b in live)
            {
                if (Runs(b) && b.startSent)
                {
                    Send(b, message);
                }
            }
        }

        // Sends Awake, OnEnable and OnDisable as the object's active state and the behaviour's
        // enabled flag require.
        internal static void RefreshBehaviour(Behaviour b)
        {
            if (b.destroyed || b.gameObject.destroyed)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awakeSent)
            {
                b.awakeSent = true;
                Send(b, "Awake");
            }
            bool wanted = active && b.enabled && !b.destroyed;
            if (wanted && !b.enableSent)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
            else if (!wanted && b.enableSent)
            {
                b.enableSent = false;
                Send(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    RefreshBehaviour(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is not null && !obj.destroyed && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.transform.Attach(null);
                gameObjects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enableSent)
                {
                    b.enableSent = false;
                    Send(b, "OnDisable");
                }
                if (b.awakeSent)
                {
                    Send(b, "OnDestroy");
                }
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co, false);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                }
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                // Only WaitForSeconds and WaitForEndOfFrame are treated specially. Any other
                // yielded value, including a Coroutine from a nested StartCoroutine, resumes the
                // routine on the next frame, whereas Unity waits for a yielded coroutine to
                // finish.
                bool waitsForEnd = co.waitingOn is WaitForEndOfFrame;
                if (endOfFrame != waitsForEnd)
                {
                    continue;
                }
                // Resumed at most once a phase; a yield made in this frame's normal phase waits
                // for the next frame (WaitForEndOfFrame: for this frame's end).
                if (co.lastStepFrame == Time.frameCount && (co.lastStepAtEnd || !endOfFrame))
                {
                    continue;
                }
                if (co.waitingOn is WaitForSeconds && Time.time + 0.0001f < co.resumeTime)
                {
                    continue;
                }
                Step(co, endOfFrame);
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void Step(Coroutine co, bool endOfFrame)
        {
            co.lastStepFrame = Time.frameCount;
            co.lastStepAtEnd = endOfFrame;
            co.waitingOn = null;
            try
            {
                co.done = !co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                co.done = true;
                return;
            }
            if (!co.done)
            {
                co.waitingOn = co.routine.Current;
                if (co.waitingOn is WaitForSeconds wait)
                {
                    co.resumeTime = Time.time + wait.seconds;
                }
            }
        }

        private static void Send(Behaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                Type[] parameters = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
                for (Type t = type; t != null && t != typeof(Behaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException?.ToString() ?? e.ToString());
            }
        }
    }
}
