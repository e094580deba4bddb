// Stand-in plumbing for the engine's player loop (UnityEngine): one frame of fixed steps, Start, Update,
// coroutines, LateUpdate, rendering, end-of-frame coroutines and deferred destroys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        static int lastScreenW = -1, lastScreenH = -1;

        internal static void Frame(float unscaledDelta)
        {
            if (unscaledDelta < 0f) unscaledDelta = 0f;
            Time.frameCount++;
            Time.unscaledFrameDelta = unscaledDelta;
            Time.unscaledTimeD += unscaledDelta;
            float scaled = Math.Min(unscaledDelta, Time.maximumDeltaTime) * Time.timeScale;
            Time.frameDelta = scaled;
            Time.timeD += scaled;

            Application.FlushOtherThreadLogs();
            SceneObjects.behaviours.RemoveAll(b => b.destroyed);
            StartPending();

            // Fixed steps for the scaled time that has passed.
            double fdt = Time.fixedDeltaTime;
            while (Time.fixedTimeD + fdt <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += fdt;
                Time.fixedUnscaledTimeD += Time.fixedUnscaledDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    CallAll("FixedUpdate");
                    Coroutines.RunPhase(CoroutinePhase.Fixed);
                    try { Physics.Step((float)fdt); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                finally { Time.inFixedStep = false; }
                fdt = Time.fixedDeltaTime;
            }

            StartPending();
            CallAll("Update");
            Coroutines.RunPhase(CoroutinePhase.Update);
            // Behaviours made during Update start before LateUpdate and rendering, as the engine's delayed start.
            StartPending();
            CallAll("LateUpdate");
            CheckScreenSize();
            try { Camera.RenderAll(); }
            catch (Exception e) { Debug.LogException(e); }
            Coroutines.RunPhase(CoroutinePhase.EndOfFrame);
            Lifecycle.FlushDestroys();
            Application.FlushOtherThreadLogs();
        }

        // Start of every enabled behaviour that has not started yet.
        static void StartPending()
        {
            foreach (var b in SceneObjects.behaviours.ToArray())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                MessageDispatch.Call(b, "Start");
            }
        }

        static void CallAll(string message)
        {
            foreach (var b in SceneObjects.behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled && MessageDispatch.Find(b.GetType(), message, 0) != null)
                    MessageDispatch.Call(b, message);
        }

        // A change of the screen's size reaches every RectTransform whose rect changes with it.
        static void CheckScreenSize()
        {
            int w = Screen.width, h = Screen.height;
            if (w == lastScreenW && h == lastScreenH) return;
            bool first = lastScreenW < 0;
            lastScreenW = w; lastScreenH = h;
            if (first) return;
            foreach (var go in SceneObjects.All)
                if (go.transformComponent.parentTransform == null) RectTransform.CheckDimensions(go.transformComponent);
        }

        // OnApplicationQuit on every behaviour, then everything destroyed (OnDisable, OnDestroy).
        internal static void Shutdown()
        {
            foreach (var b in SceneObjects.behaviours.ToArray())
                if (!b.destroyed && b.awoken) MessageDispatch.Call(b, "OnApplicationQuit");
            Application.RaiseQuitting();
            PlayerPrefs.Save();
            Lifecycle.DestroyAll();
        }
    }
}
