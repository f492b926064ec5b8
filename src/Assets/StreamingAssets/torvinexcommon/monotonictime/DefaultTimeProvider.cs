/*
 * Fallback clock that reads DateTime.UtcNow in milliseconds. Boot time subtracts
 * Environment.TickCount, the milliseconds since the system started.
 */
using System;
using UnityEngine;

namespace com.torvinex.pangolin.time
{
    public class DefaultTimeProvider : ISystemTimeProvider
    {
        public long GetMonotonicTime()
        {
            return DateTime.UtcNow.Ticks / 10000;
        }

        public long GetBootTime()
        {
            return DateTime.UtcNow.Ticks / 10000 - System.Environment.TickCount;
        }
    }
}
