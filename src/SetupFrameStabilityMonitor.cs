/*
 * Logs one CSV row per frame with the unscaled frame time, instant and rolling FPS, a hitch flag
 * and an optional event label, and writes a summary CSV of percentiles and hitch counts when the
 * object is destroyed or the app quits. Awake keeps the object across scene loads and opens the
 * detail file under persistentDataPath. Update appends rows and flushes about once a second.
 * FinishLogging closes the writer and builds the summary from frame times held in memory. Mark
 * sets a label that the next row written carries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// A small benchmarking helper for Eye-Sim setup runs.
// It records how long individual frames take instead of only recording FPS.
// FPS is useful, but one long hitch can hide inside an otherwise fast average FPS.
public class SetupFrameStabilityMonitor : MonoBehaviour {
    [Header("Output")]
    public string runLabel = "eyesim_setup";
    public string detailFilePrefix = "setup_frame_times";
    public string summaryFilePrefix = "setup_frame_summary";

    [Header("Hitch Detection")]
    public float hitchThresholdMs = 50f;
    /// <summary>
    /// At zero or below, the queue empties every frame and rolling_fps falls back to the instant
    /// value.
    /// </summary>
    public int rollingWindowFrames = 60;

    /// <summary>
    /// Every frame time of the run is kept here for the summary, so memory grows with run length.
    /// </summary>
    private readonly List<float> frameTimesMs = new List<float>();
    private readonly Queue<float> rollingWindow = new Queue<float>();
    private StreamWriter detailWriter;
    /// <summary>
    /// Sum of the queue's values, kept in step by adding on enqueue and subtracting on dequeue, so
    /// the average needs no loop.
    /// </summary>
    private float rollingTotalMs;
    private float startTime;
    private float lastFlushTime;
    private int frameIndex;
    private string detailPath;
    private string summaryPath;
    /// <summary>
    /// Cleared after each row, so a mark appears on one frame only.
    /// </summary>
    private string nextEvent = "";

    private void Awake() {
        // Keep one instance while EyeSim changes scenes.
        DontDestroyOnLoad(gameObject);
        StartLogging();
    }

    private void Update() {
        // Use keys 1-4 and 0 to label important testing events.
        if (Input.GetKeyDown(KeyCode.Alpha1)) Mark("load_robot");
        if (Input.GetKeyDown(KeyCode.Alpha2)) Mark("start_program");
        if (Input.GetKeyDown(KeyCode.Alpha3)) Mark("client_connect");
        if (Input.GetKeyDown(KeyCode.Alpha4)) Mark("command_burst");
        if (Input.GetKeyDown(KeyCode.Alpha0)) Mark("end_marker");

        // Unscaled time keeps Time.timeScale changes from distorting the measured frame cost; the
        // guard below avoids dividing by zero.
        float deltaMs = Time.unscaledDeltaTime * 1000f;
        float fps = deltaMs > 0f ? 1000f / deltaMs : 0f;
        float elapsed = Time.realtimeSinceStartup - startTime;

        frameTimesMs.Add(deltaMs);
        rollingWindow.Enqueue(deltaMs);
        rollingTotalMs += deltaMs;

        // Rolling FPS shows whether EyeSim was steady recently.
        // It is smoothed, so it hides tiny frame-by-frame differences.
        while (rollingWindow.Count > rollingWindowFrames) {
            rollingTotalMs -= rollingWindow.Dequeue();
        }

        // For example, 60 frames summing 1200 ms give a 20 ms average and a rolling FPS of 50.
        float rollingDeltaMs = rollingWindow.Count > 0
            ? rollingTotalMs / rollingWindow.Count
            : deltaMs;
        float rollingFps = rollingDeltaMs > 0f ? 1000f / rollingDeltaMs : 0f;
        // A frame exactly at the threshold counts as a hitch; the summary uses the same >= test.
        int hitch = deltaMs >= hitchThresholdMs ? 1 : 0;

        // Column order must match the header written in StartLogging.
        detailWriter.WriteLine(
            frameIndex.ToString() + "," +
            elapsed.ToString("F4", CultureInfo.InvariantCulture) + "," +
            deltaMs.ToString("F4", CultureInfo.InvariantCulture) + "," +
            fps.ToString("F4", CultureInfo.InvariantCulture) + "," +
            rollingFps.ToString("F4", CultureInfo.InvariantCulture) + "," +
            hitch.ToString() + "," +
            Escape(nextEvent));

        nextEvent = "";
        frameIndex++;

        // Flushing about once a second limits lost rows if the process ends without OnDestroy or
        // OnApplicationQuit, and avoids a disk write every frame.
        if (Time.realtimeSinceStartup - lastFlushTime > 1.0f) {
            detailWriter.Flush();
            lastFlushTime = Time.realtimeSinceStartup;
        }
    }

    public void Mark(string label) {
        nextEvent = label;
        Debug.Log("[SetupFrameStabilityMonitor] Mark: " + label);
    }

    private void StartLogging() {
        // A timestamp to the second keeps runs apart; two starts in the same second with the same
        // label get the same path.
        string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        string safeRunLabel = MakeSafeFileName(runLabel);
        detailPath = Path.Combine(
            Application.persistentDataPath,
            detailFilePrefix + "_" + safeRunLabel + "_" + timestamp + ".csv");
        summaryPath = Path.Combine(
            Application.persistentDataPath,
            summaryFilePrefix + "_" + safeRunLabel + "_" + timestamp + ".csv");

        detailWriter = new StreamWriter(detailPath);
        detailWriter.WriteLine("frame,elapsed_s,delta_ms,fps,rolling_fps,hitch,event");
        startTime = Time.realtimeSinceStartup;
        lastFlushTime = startTime;

        Debug.Log("[SetupFrameStabilityMonitor] Logging frame times to: " + detailPath);
    }

    private void OnApplicationQuit() {
        FinishLogging();
    }

    private void OnDestroy() {
        FinishLogging();
    }

    private void FinishLogging() {
        // OnApplicationQuit and OnDestroy can both call this; nulling the writer makes the second
        // call return early, so the summary is written once.
        if (detailWriter == null) return;

        detailWriter.Flush();
        detailWriter.Close();
        detailWriter = null;

        WriteSummary();
        Debug.Log("[SetupFrameStabilityMonitor] Summary saved to: " + summaryPath);
    }

    private void WriteSummary() {
        // With no frames there is nothing to summarise, and Mean would divide by zero.
        if (frameTimesMs.Count == 0) return;

        List<float> sorted = new List<float>(frameTimesMs);
        sorted.Sort();

        // The experiment uses frame time percentiles and hitch count, not only FPS.
        float duration = Time.realtimeSinceStartup - startTime;
        float meanMs = Mean(frameTimesMs);
        float p50 = Percentile(sorted, 0.50f);
        float p95 = Percentile(sorted, 0.95f);
        float p99 = Percentile(sorted, 0.99f);
        float maxMs = sorted[sorted.Count - 1];
        int hitchCount = 0;

        for (int i = 0; i < frameTimesMs.Count; i++) {
            if (frameTimesMs[i] >= hitchThresholdMs) hitchCount++;
        }

        using (StreamWriter writer = new StreamWriter(summaryPath)) {
            writer.WriteLine("metric,value");
            writer.WriteLine("run_label," + Escape(runLabel));
            writer.WriteLine("duration_s," + duration.ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("frames," + frameTimesMs.Count.ToString());
            writer.WriteLine("mean_delta_ms," + meanMs.ToString("F4", CultureInfo.InvariantCulture));
            // This is total frames over total frame time, not the average of per-frame FPS: frames
            // of 10 ms and 30 ms give 50, not 66.7.
            writer.WriteLine("mean_fps," + (1000f / meanMs).ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("p50_delta_ms," + p50.ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("p95_delta_ms," + p95.ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("p99_delta_ms," + p99.ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("max_delta_ms," + maxMs.ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("hitch_threshold_ms," + hitchThresholdMs.ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("hitch_count," + hitchCount.ToString());
            // 100f makes the division floating-point: 3 hitches in 200 frames give 1.5.
            writer.WriteLine("hitch_percent," + (100f * hitchCount / frameTimesMs.Count).ToString("F4", CultureInfo.InvariantCulture));
            writer.WriteLine("detail_csv," + Escape(detailPath));
        }
    }

    private static float Mean(List<float> values) {
        float total = 0f;
        for (int i = 0; i < values.Count; i++) total += values[i];
        return total / values.Count;
    }

    private static float Percentile(List<float> sorted, float percentile) {
        // Nearest rank: with 200 frames, p95 gives ceil(190) - 1 = index 189, the 190th smallest;
        // the clamp keeps a percentile of 0 from giving index -1.
        int index = Mathf.CeilToInt(sorted.Count * percentile) - 1;
        index = Mathf.Clamp(index, 0, sorted.Count - 1);
        return sorted[index];
    }

    /// <summary>
    /// Replaces each invalid file-name character and each space with an underscore, so "my run/1"
    /// becomes "my_run_1".
    /// </summary>
    private static string MakeSafeFileName(string value) {
        char[] invalid = Path.GetInvalidFileNameChars();
        for (int i = 0; i < invalid.Length; i++) {
            value = value.Replace(invalid[i], '_');
        }
        return value.Replace(' ', '_');
    }

    /// <summary>
    /// CSV quoting: null becomes empty, and a value with a comma or quote is wrapped in quotes with
    /// inner quotes doubled, so a,"b" becomes "a,""b""".
    /// </summary>
    private static string Escape(string value) {
        if (value == null) return "";
        if (value.IndexOf(',') < 0 && value.IndexOf('"') < 0) return value;
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }
}
