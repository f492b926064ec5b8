// Stands in for the Unity engine: what the device says about itself.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }
    }
}
