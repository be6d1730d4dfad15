// Stand-in for the Unity engine's coroutine yield instructions and the fixed-step clock.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_method;
        internal bool m_done;
        internal bool m_endOfFrame;
        internal int m_yieldFrame;
        internal Func<bool> m_ready;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_done;
        public bool isDone { get { return m_done; } }
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_done = true; completed?.Invoke(this); }
    }

    /// <summary>Each frame moves the clock one fixed step (1/30 s) scaled by timeScale.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is the frame-stepped unscaled clock, so it stays still between frames. Unity gives
        /// real wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// This returns deltaTime unsmoothed, where Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// This starts at 1/30 s, unlike Unity's default of 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Engine.FrameStep;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static float s_levelStart;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameStep;
            unscaledTime += Engine.FrameStep;
            deltaTime = Engine.FrameStep * timeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() { s_levelStart = time; }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; s_levelStart = 0; }
    }
}
