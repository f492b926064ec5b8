/*
 * Language-config handle with a lazily created static Instance that also serves as the global
 * ITranslator. Its constructor registers itself as SALang.Translator, so reading Instance for the
 * first time also sets up translation. The ITranslator members delegate to Lang, Data and SALang.
 * Save is passed to the base only for configs compatible with the app.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pangolin.Utility;
using raksha;
using com.torvinex.logger;
using com.torvinex.sharedlang;

public class LangConfigHandler : ConfigHandle<com.torvinex.sharedlang.LangConfig>, ITranslator
{
    private static LangConfigHandler _instance;

    public LangConfigHandler(RakshaRoot root, RakshaRoot bakedRoot) : base(root, bakedRoot)
    {
        // Each construction overwrites the global translator, so the most recently built handler
        // wins even if Instance is later set to another.
        SALang.Translator = this;
    }

    public static LangConfigHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LangConfigHandler(RakshaItem.DefaultRoot, RakshaItem.DefaultRoot);
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    public override string PreferredVariant
    {
        get
        {
            // Always asks for the "all" variant.
            return "all";
        }
    }

    #region ITranslator members

    public string Tran(string id, Dictionary<string, string> replacements, string fallback)
    {
        return Lang.Tran(id, replacements, fallback);
    }

    public IEnumerable<string> GetKeys()
    {
        // A lazy query over Data.translations, evaluated on each enumeration; duplicate ids are
        // not removed.
        return Data.translations.Select(t => t.id);
    }

    public bool HasTran(string id)
    {
        return SALang.HasTran(id);
    }

    #endregion

    public override string GetBakedResourcePath()
    {
        return "config/" + Name;
    }

    public override void Save(byte[] bytes)
    {
        // Deserialized only for the compatibility check; an incompatible config is logged and not
        // saved.
        var lang = bytes.FromBytes<LangConfig>();
        if (AppConfig.IsConfigCompatibleWithApp(lang))
        {
            base.Save(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Not saving langconfig ", lang.version, lang.version.ParseVersion(), " as it's not compatible with ", "1.20.1.4082", "1.20.1.4082".ParseVersion());
        }
    }
}
