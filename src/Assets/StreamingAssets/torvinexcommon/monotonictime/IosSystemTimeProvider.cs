/*
 * Passes both clock values straight through from native functions imported from "__Internal".
 * Their units and origin are set by that native code.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace com.torvinex.pangolin.time
{
    public class IosSystemTimeProvider : ISystemTimeProvider
    {
        [DllImport("__Internal")]
        private static extern Int64 TorviNex_GetMonotonicTime();
    
        [DllImport("__Internal")]
        private static extern Int64 TorviNex_GetBootTime();

        public long GetMonotonicTime()
        {
            return TorviNex_GetMonotonicTime();
        }

        public long GetBootTime()
        {
            return TorviNex_GetBootTime();
        }
    }
}
