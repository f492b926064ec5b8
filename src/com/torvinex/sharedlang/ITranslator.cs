using System.Collections.Generic;

namespace com.torvinex.sharedlang
{
    /// <summary>
    /// Where SALang gets its texts: the translation of an id with its [key] placeholders replaced, and the ids it knows.
    /// </summary>
    public interface ITranslator
    {
        string Tran(string id, Dictionary<string, string> replacements, string fallback);

        IEnumerable<string> GetKeys();

        bool HasTran(string id);
    }
}
