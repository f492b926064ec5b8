/*
 * Keeps a UI Text translated, either from a fixed id with a fallback or from a random translation
 * whose id starts with a given prefix. In play mode, Awake translates once and later language
 * changes re-translate. In edit mode, Awake only captures the existing text as the fallback. Tran
 * lets code set the id, replacements and fallback and show the result at once; those values are
 * then reused on language changes.
 */
using com.torvinex.pangolin.config;
using com.torvinex.sharedlang;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text)), ExecuteInEditMode]
public class Translate : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances: maps a prefix to the translations that start with it and have a
    /// translation. Each entry is filled on first use and not refreshed, and an empty match is
    /// cached as well.
    /// </summary>
    static Dictionary<string, Translation[]> translationsByPrefixes = new Dictionary<string, Translation[]>();

    [SerializeField] private Text Text;
    [SerializeField] private string TranslationId = string.Empty;
    [SerializeField] private string TranslationFallback = string.Empty;
    [SerializeField] private bool translationIdIsRandomPrefix;

    string lastTranslation;
    Dictionary<string, string> replacements;

    void Awake()
    {
        if (Text == null)
            Text = GetComponent<Text>();

        if (!Application.isPlaying && string.IsNullOrEmpty(TranslationFallback))
            TranslationFallback = Text.text;

        if (Application.isPlaying)
            DoTranslation();

        DeviceSettings.LanguageChanged += HandleLanguageChanged;
    }

    void OnDestroy()
    {
        DeviceSettings.LanguageChanged -= HandleLanguageChanged;
    }

    private void HandleLanguageChanged(string newLanguage)
    {
        // Only text this component set is replaced, so text written by other code since the last
        // translation is left as is.
        if (Text.text == lastTranslation)
        {
            DoTranslation();
        }
    }

    private void DoTranslation()
    {
        if (translationIdIsRandomPrefix)
        {
            Translation[] validPrefixes;
            if (!translationsByPrefixes.TryGetValue(TranslationId, out validPrefixes))
            {
                translationsByPrefixes[TranslationId] = validPrefixes = Array.FindAll(LangConfigHandler.Instance.Data.translations, t => t.id.StartsWith(TranslationId, StringComparison.InvariantCulture) && Lang.HasTran(t));
            }

            // With no matching translations, the text is left unchanged.
            if (validPrefixes != null && validPrefixes.Length > 0)
            {
                // Integer Random.Range excludes the upper bound, so i is always a valid index.
                var i = UnityEngine.Random.Range(0, validPrefixes.Length);

                SetTranslation(Lang.Tran(validPrefixes[i].id, replacements));
            }
        }
        else
        {
            SetTranslation(Lang.Tran(TranslationId, replacements, TranslationFallback));
        }
    }

    void SetTranslation(string textText)
    {
        lastTranslation = textText;

        // Tran may run before Awake has looked up the component, so it is fetched here if still
        // missing.
        if (!Text)
            Text = GetComponent<Text>();

        Text.text = textText;
    }

    public void Tran(string id, string key, string value, string fallback = null)
    {
        Tran(id, new Dictionary<string, string> { { key, value } }, fallback);
    }

    public void Tran(string id, Dictionary<string, string> replacements, string fallback = null)
    {
        TranslationId = id;
        this.replacements = replacements;
        TranslationFallback = fallback;
        
        SetTranslation(Lang.Tran(id, replacements, fallback));
    }
}
