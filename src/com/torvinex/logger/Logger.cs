using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace com.torvinex.logger
{
    /// <summary>
    /// The game's log. Each call writes one line to the Unity console: its channel, then its parameters
    /// one after another, separated by spaces. Lines also go to the Logstash logger once it is set up.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Asks whoever reads the logs to look at an error soon.
        /// </summary>
        public enum LogFollowup
        {
            GrabAsap
        }

        private const string LevelInfo = "INFO";
        private const string LevelWarn = "WARN";
        private const string LevelError = "ERROR";

        public static void Log(params object[] parameters)
        {
            Write(LevelInfo, null, GetStringOf(parameters));
        }

        public static void LogCh(string channel, params object[] parameters)
        {
            Write(LevelInfo, channel, GetStringOf(parameters));
        }

        public static void Info(params object[] parameters)
        {
            Write(LevelInfo, null, GetStringOf(parameters));
        }

        public static void InfoCh(string channel, params object[] parameters)
        {
            Write(LevelInfo, channel, GetStringOf(parameters));
        }

        public static void Warn(params object[] parameters)
        {
            Write(LevelWarn, null, GetStringOf(parameters));
        }

        public static void WarnCh(string channel, params object[] parameters)
        {
            Write(LevelWarn, channel, GetStringOf(parameters));
        }

        public static void Error(params object[] parameters)
        {
            Write(LevelError, null, GetStringOf(parameters));
        }

        public static void ErrorCh(string channel, params object[] parameters)
        {
            Write(LevelError, channel, GetStringOf(parameters));
        }

        /// <summary>
        /// An error with the number that identifies where it comes from.
        /// </summary>
        public static void ErrorCh(string channel, int code, params object[] parameters)
        {
            Write(LevelError, channel, "#" + code + " " + GetStringOf(parameters));
        }

        public static void ErrorCh(string channel, LogFollowup followup, params object[] parameters)
        {
            Write(LevelError, channel, followup + " " + GetStringOf(parameters));
        }

        /// <summary>
        /// The parameters as one line: each written out (the items of a list between brackets), separated by spaces.
        /// </summary>
        public static string GetStringOf(params object[] parameters)
        {
            if (parameters == null)
            {
                return "null";
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append(' ');
                }
                Append(builder, parameters[i]);
            }
            return builder.ToString();
        }

        private static void Append(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is IEnumerable && !(value is string))
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(", ");
                    }
                    Append(builder, item);
                    first = false;
                }
                builder.Append(']');
            }
            else
            {
                builder.Append(value);
            }
        }

        private static void Write(string level, string channel, string message)
        {
            string line = channel == null ? message : "[" + channel + "] " + message;
            if (level == LevelError)
            {
                Debug.LogError(line);
            }
            else if (level == LevelWarn)
            {
                Debug.LogWarning(line);
            }
            else
            {
                Debug.Log(line);
            }

            if (LogstashLogger.Instance != null)
            {
                LogstashLogger.Instance.Add(level, line);
            }
        }
    }
}
