// Stands in for the Unity engine: a Java class of the Android system, answering the static calls the scripts make
// from this machine (the system clocks); any other call fails as a missing Java method does.
using System;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        private readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result;
            switch (className + "." + methodName)
            {
                case "android.os.SystemClock.elapsedRealtime":
                    result = Environment.TickCount64;
                    break;
                case "java.lang.System.currentTimeMillis":
                    result = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    break;
                default:
                    throw new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + methodName);
            }
            return (T)Convert.ChangeType(result, typeof(T));
        }
    }
}
