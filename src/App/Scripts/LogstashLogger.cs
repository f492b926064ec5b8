using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Keeps the latest log lines and, when asked, makes a Logstash event of them with the standard fields
/// (time, platform, device, environment). Service, called each frame, ships the waiting events as JSON lines
/// to the log file that the Logstash shipper collects.
/// </summary>
public class LogstashLogger
{
    private const int MaxLines = 200;

    public static LogstashLogger Instance { get; set; }

    private readonly string path;
    private readonly Queue<string> lines = new Queue<string>();
    private readonly List<string> pending = new List<string>();

    public LogstashLogger(string path)
    {
        this.path = path;
    }

    public void Add(string level, string line)
    {
        lines.Enqueue(DateTime.UtcNow.ToString("o") + " " + level + " " + line);
        while (lines.Count > MaxLines)
        {
            lines.Dequeue();
        }
    }

    public void SendWithStandardFields(string message)
    {
        Dictionary<string, object> fields = new Dictionary<string, object>
        {
            { "@timestamp", DateTime.UtcNow.ToString("o") },
            { "message", message },
            { "platform", Application.platform.ToString() },
            { "device", SystemInfo.deviceModel },
            { "environment", EnvironmentPrefs.environment },
            { "log", lines.ToArray() }
        };
        pending.Add(JsonWriter.Serialize(fields));
    }

    public void Service()
    {
        if (pending.Count == 0)
        {
            return;
        }

        File.AppendAllLines(path, pending);
        pending.Clear();
    }
}
