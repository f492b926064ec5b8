// Stands in for the Unity engine: the engine's enumerations that the scripts name.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        WP8Player = 26,
        WebGLPlayer = 17,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
    }

    /// <summary>
    /// Unity's KeyCode names every key, but only these keys are defined here, so any other key code
    /// is a bare number with no name.
    /// </summary>
    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        B = 98,
        C = 99,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        N = 110,
        O = 111,
        P = 112,
        T = 116,
        U = 117,
        V = 118,
        X = 120,
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
        Hungarian = 18,
    }
}
