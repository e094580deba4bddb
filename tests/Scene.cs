using System;
using System.Threading;
using StandIn;

namespace Tests
{
    // The program as its host starts it: the stand-in's player runs the start, once per test run.
    static class Scene
    {
        internal const float Frame = 0.02f;

        internal static void Start()
        {
            if (Player.IsStarted) return;
            Player.Start();
            Player.Step(1, Frame);
        }

        // Frames until the condition holds; the server's threads get real time between frames.
        internal static void StepUntil(Func<bool> condition, int maxFrames = 500)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Player.Step(1, Frame);
                Thread.Sleep(2);
            }
            if (!condition()) throw new TimeoutException("The condition did not hold in time.");
        }
    }
}
