using System.Collections.Generic;
using UnityEngine.UI;
using com.torvinex.pangolin.config;
using com.torvinex.sharedlang;
using raksha;

/// <summary>
/// The game's texts, from the loaded language config: the translation of an id in the language of SALang.Culture
/// (English when it has none), with each [key] placeholder replaced by its value; the fallback when the config has
/// no such text, and the id itself when there is no fallback either.
/// </summary>
public static class Lang
{
    private const string DefaultLanguage = "en";

    public static string Tran(string id, string fallback = null)
    {
        return Tran(id, (Dictionary<string, string>)null, fallback);
    }

    public static string Tran(string id, string key, string value, string fallback = null)
    {
        return Tran(id, new Dictionary<string, string> { { key, value } }, fallback);
    }

    public static string Tran(string id, Dictionary<string, string> replacements, string fallback = null)
    {
        string text = GetText(id) ?? fallback ?? id;
        if (text != null && replacements != null)
        {
            foreach (var replacement in replacements)
            {
                text = text.Replace("[" + replacement.Key + "]", replacement.Value);
            }
        }
        return text;
    }

    public static void SetTran(Text label, string id, string fallback = null)
    {
        label.text = Tran(id, fallback);
    }

    public static void SetTran(Text label, string id, string key, string value, string fallback = null)
    {
        label.text = Tran(id, key, value, fallback);
    }

    public static bool HasTran(Translation translation)
    {
        return translation != null && GetText(translation) != null;
    }

    private static string GetText(string id)
    {
        var config = RakshaItem.DefaultRoot.GetDb<LangConfig>();
        if (config == null || string.IsNullOrEmpty(id))
        {
            return null;
        }
        var translation = config.GetTranslationById(id);
        return translation != null ? GetText(translation) : null;
    }

    private static string GetText(Translation translation)
    {
        var text = FindText(translation, SALang.Culture.TwoLetterISOLanguageName) ?? FindText(translation, DefaultLanguage);
        return text != null ? text.value : null;
    }

    private static StringKeyStringValuePair FindText(Translation translation, string language)
    {
        return System.Array.Find(translation.texts, t => t.key == language);
    }
}
