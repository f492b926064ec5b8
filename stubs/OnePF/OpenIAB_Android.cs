// Stands in for OpenIAB's OpenIAB_Android (OnePF): the names of the Android stores.
public class OpenIAB_Android
{
    public const string STORE_GOOGLE = "com.google.play";
}
