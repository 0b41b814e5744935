// Stand-in for the Unity engine, written for this project: Time, advanced by the frame loop (Engine.Step).
namespace UnityEngine
{
    public sealed class Time
    {
        public static float deltaTime { get; internal set; }

        // Seconds since the start of the game (simulated: the sum of the frame steps).
        public static float time { get; internal set; }

        // Simulated too, so runs are repeatable.
        public static float realtimeSinceStartup { get; internal set; }

        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = 1f / 60f;
            time = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
            realtimeSinceStartup += dt;
        }
    }
}
