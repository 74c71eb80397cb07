// Stand-in for Unity's Time: advanced by the engine loop (Engine.Step).
namespace UnityEngine
{
    /// <summary>
    /// Time moves only in BeginFrame, so realtimeSinceStartup sums stepped frames rather than
    /// wall-clock time as in Unity.
    /// </summary>
    public static class Time
    {
        static float dt, fixedDt = 0.02f;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedDt : dt; } }
        public static float fixedDeltaTime { get { return fixedDt; } set { fixedDt = value; } }
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frameDt)
        {
            frameCount++;
            dt = frameDt * timeScale;
            time += dt;
            realtimeSinceStartup += frameDt;
        }
        internal static void Reset()
        {
            dt = 0; fixedDt = 0.02f; time = 0; fixedTime = 0; timeScale = 1f; realtimeSinceStartup = 0; frameCount = 0; inFixedStep = false;
        }
    }
}
