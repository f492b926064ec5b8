/*
 * Declares a source of two long time readings: monotonic time and boot time.
 */
namespace com.torvinex.pangolin.time
{
    public interface ISystemTimeProvider
    {
        long            GetMonotonicTime            ();
        long            GetBootTime                 ();
    }
}
