using System.Globalization;
using System.Linq;
using com.torvinex.sharedlang;

/// <summary>
/// The shared language settings: the culture that texts are chosen and formatted for, and the translator that knows them.
/// </summary>
public static class SALang
{
    public static CultureInfo Culture = CultureInfo.CurrentCulture;

    public static ITranslator Translator;

    public static bool HasTran(string id)
    {
        return Translator != null && Translator.GetKeys().Contains(id);
    }
}
