// Plain stand-in for the Unity engine, not the engine: the frame step, time, coroutines, input and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Engine-internal entry used by the host and the tests to run frames.
    public static class PlayerLoop
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static event Action FrameStarting;
        public static event Action Resetting;
        internal static bool inStep;
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static float fixedTime;

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            inStep = true;
            try
            {
                try { FrameStarting?.Invoke(); } catch (Exception e) { Report(e); }
                foreach (var b in Behaviours())
                    if (!b.started && Runs(b, false)) { b.started = true; Lifecycle.Send(b, "Start"); }
                fixedTime += deltaTime;
                // At most ten FixedUpdate steps run per frame, and any backlog beyond one step is
                // then dropped, whereas Unity limits catch-up through Time.maximumDeltaTime.
                // Time.time also keeps the frame's value during these steps, while Unity reports
                // Time.fixedTime inside FixedUpdate.
                for (int n = 0; fixedTime >= Time.fixedDeltaTime && n < 10; n++)
                {
                    fixedTime -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Send("FixedUpdate");
                }
                fixedTime = Math.Min(fixedTime, Time.fixedDeltaTime);
                Time.deltaTime = deltaTime;
                Send("Update");
                Coroutine.RunAll();
                Send("LateUpdate");
                while (pendingDestroy.Count > 0)
                {
                    var batch = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (var o in batch) Object.DestroyNow(o);
                }
            }
            finally
            {
                inStep = false;
                Input.EndFrame();
            }
        }

        // Destroys every object at once and puts the engine back to its starting state.
        public static void Reset()
        {
            inStep = false;
            pendingDestroy.Clear();
            foreach (var go in GameObject.all.ToArray())
                if (go.transform.parentT == null) Object.DestroyNow(go);
            GameObject.all.Clear();
            Coroutine.running.Clear();
            Time.time = Time.deltaTime = fixedTime = 0f;
            Time.frameCount = 0;
            Input.Clear();
            Random.Reset();
            PlayerPrefs.Reload();
            Exceptions.Clear();
            Resetting?.Invoke();
        }

        public static void Pause(bool paused) => SendAll("OnApplicationPause", paused);
        public static void Quit() => SendAll("OnApplicationQuit");

        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            Exceptions.Add(e);
        }

        static List<MonoBehaviour> Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().ToList();
        static bool Runs(MonoBehaviour b, bool mustHaveStarted) =>
            !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && (b.started || !mustHaveStarted);
        static void Send(string message)
        {
            foreach (var b in Behaviours()) if (Runs(b, true)) Lifecycle.Send(b, message);
        }
        static void SendAll(string message, params object[] args)
        {
            foreach (var b in Behaviours()) if (!b.destroyed) Lifecycle.Send(b, message, args);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        public bool isDone { get => done; internal set => done = value; }
    }

    // A running coroutine: a stack of iterators (nested IEnumerators run inside it) and what it waits on.
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        int waitFrame;
        float waitUntil;
        bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { PlayerLoop.Report(e); Finish(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = top.Current;
                waitFrame = Time.frameCount;
                if (waitingOn is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
        }

        bool Ready => Time.frameCount > waitFrame && waitingOn switch
        {
            WaitForSeconds _ => Time.time >= waitUntil,
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        internal void Stop() { done = true; running.Remove(this); }

        // A coroutine waiting on this one resumes at once, as in the engine.
        void Finish()
        {
            Stop();
            foreach (var c in running.ToArray())
                if (!c.done && c.waitingOn == this) c.Advance();
        }

        internal static void RunAll()
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.Stop();
                else if (c.Ready) c.Advance();
            }
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        // Host side: pressing a key also marks it down for the next frame step.
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (!isHeld) held.Remove(key);
            else if (held.Add(key)) down.Add(key);
        }
        public static void SetMouseButton(int button, bool isHeld) => mouse[button] = isHeld;
        // Host side: the value of an axis named in the input settings (a gamepad's sticks and d-pad).
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => button >= 0 && button < mouse.Length && mouse[button];
        public static bool anyKey => held.Count > 0 || mouse.Any(b => b);

        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws ArgumentException for an
        /// axis not defined in the input settings.
        /// </summary>
        public static float GetAxisRaw(string axis) => axes.TryGetValue(axis, out float value) ? value : 0f;

        /// <summary>
        /// Only the names "joystick button 0" to "joystick button 9" are understood, and any other
        /// name throws, whereas Unity also accepts key names such as "a" or "space".
        /// </summary>
        static KeyCode KeyFromName(string name)
        {
            if (name.StartsWith("joystick button ") && int.TryParse(name.Substring(16), out int button) && button >= 0 && button <= 9)
                return KeyCode.JoystickButton0 + button;
            throw new ArgumentException($"Input Key named: {name} is unknown");
        }

        internal static void EndFrame() => down.Clear();
        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            Array.Clear(mouse, 0, mouse.Length);
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error, not to Unity's console.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
