// Stands in for the build's Google Play licence key holder. It holds no key: there is no store account here.
public static class GooglePlay_Key
{
    public static string get(object salt)
    {
        return string.Empty;
    }
}
