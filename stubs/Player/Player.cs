// The stand-in's own player (not an engine API): starts the scripts as the engine does when a player starts
// (RuntimeInitializeOnLoadMethod methods) and runs frames, in real time (Run) or stepped by tests (Step).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace StandIn
{
    public static class Player
    {
        static bool started;
        static volatile bool stopRequested;

        public static bool IsStarted => started;

        /// <summary>Loads the script assemblies and calls their [RuntimeInitializeOnLoadMethod] methods,
        /// BeforeSceneLoad ones first. A second call does nothing.</summary>
        public static void Start()
        {
            if (started) return;
            started = true;
            UnityEngine.Application.mainThreadId = Environment.CurrentManagedThreadId;
            var assemblies = LoadScriptAssemblies();
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType when)>();
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) methods.Add((m, attr.loadType));
                    }
            }
            // Unity loads the first scene between the BeforeSceneLoad and AfterSceneLoad calls;
            // this stub loads none, so the AfterSceneLoad methods, which include those that give
            // no load type, run straight after the others.
            int Order(RuntimeInitializeLoadType t) => t switch
            {
                RuntimeInitializeLoadType.SubsystemRegistration => 0,
                RuntimeInitializeLoadType.AfterAssembliesLoaded => 1,
                RuntimeInitializeLoadType.BeforeSplashScreen => 2,
                RuntimeInitializeLoadType.BeforeSceneLoad => 3,
                _ => 4,
            };
            foreach (var (m, _) in methods.OrderBy(x => Order(x.when)))
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        // Every assembly beside the host (and every one already loaded) that references the stand-in.
        static List<Assembly> LoadScriptAssemblies()
        {
            string standIn = typeof(UnityEngine.Object).Assembly.GetName().Name;
            bool References(Assembly a) => a.GetReferencedAssemblies().Any(r => r.Name == standIn);
            var loaded = AppDomain.CurrentDomain.GetAssemblies().ToList();
            try
            {
                foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (name == standIn || loaded.Any(a => a.GetName().Name == name)) continue;
                    try
                    {
                        var an = AssemblyName.GetAssemblyName(file);
                        if (!PeReferences(file, standIn)) continue;
                        loaded.Add(Assembly.Load(an));
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
            return loaded.Where(a => !a.IsDynamic && References(a)).Distinct().ToList();
        }

        // Whether the file's metadata references the stand-in, read without loading it.
        static bool PeReferences(string file, string standIn)
        {
            try
            {
                using var stream = File.OpenRead(file);
                using var pe = new System.Reflection.PortableExecutable.PEReader(stream);
                if (!pe.HasMetadata) return false;
                var md = System.Reflection.Metadata.PEReaderExtensions.GetMetadataReader(pe);
                foreach (var h in md.AssemblyReferences)
                    if (md.GetString(md.GetAssemblyReference(h).Name) == standIn) return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>Starts, then runs frames in real time until Application.Quit, Ctrl+C or SIGTERM; then
        /// OnApplicationQuit, PlayerPrefs.Save and the destruction of every object. Returns the exit code.</summary>
        public static int Run(string[] args)
        {
            Start();
            stopRequested = false;
            ConsoleCancelEventHandler onCancel = (s, e) => { e.Cancel = true; stopRequested = true; };
            Console.CancelKeyPress += onCancel;
            PosixSignalRegistration sigterm = null;
            try { sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stopRequested = true; }); }
            catch (Exception) { }
            try
            {
                var clock = Stopwatch.StartNew();
                double last = 0;
                while (true)
                {
                    if (stopRequested) break;
                    if (UnityEngine.Application.quitRequested)
                    {
                        if (UnityEngine.Application.AskWantsToQuit()) break;
                        UnityEngine.Application.quitRequested = false;
                    }
                    // A targetFrameRate of 0 or below paces frames at 60 per second here, whereas
                    // a Unity standalone player then runs as fast as it can when vSync is off.
                    int fps = UnityEngine.Application.targetFrameRate > 0 ? UnityEngine.Application.targetFrameRate : 60;
                    double frame = 1.0 / fps;
                    double wait = last + frame - clock.Elapsed.TotalSeconds;
                    if (wait > 0.0005) Thread.Sleep(TimeSpan.FromSeconds(wait));
                    double now = clock.Elapsed.TotalSeconds;
                    float dt = (float)(now - last);
                    last = now;
                    EngineLoop.Frame(dt);
                }
            }
            finally
            {
                Console.CancelKeyPress -= onCancel;
                sigterm?.Dispose();
            }
            EngineLoop.Shutdown();
            return UnityEngine.Application.exitCode;
        }

        /// <summary>Starts if needed, then runs exactly that many frames of deltaTime unscaled seconds each.</summary>
        public static void Step(int frames, float deltaTime)
        {
            Start();
            for (int i = 0; i < frames; i++) EngineLoop.Frame(deltaTime);
        }
    }
}
