/*
 * Versioned language configuration: its version, the range of client versions it accepts, the
 * languages and the translations. The two lookups search those arrays by id. ReadKey and Write map
 * the five fields to keys 1 to 5, skip unknown keys, and leave empty strings and null arrays out
 * of the bytes.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.sharedlang
{
    public class LangConfig : RakshaItem, VersionedRakshaItem
    {


        /// <summary>
        /// Returned by GetVersion. It stays "" when key 1 is absent.
        /// </summary>
        [DefaultValue("")]
        public string version = "";
        [DefaultValue("")]
        public string minimumClientVersion = "";
        [DefaultValue("")]
        public string maximumClientVersion = "";
        public Language[] languages = new Language[] {};
        public Translation[] translations = new Translation[] {};
        /// <summary>
        /// Array.Find returns the first language with this id, or null when none matches.
        /// </summary>
        public Language GetLanguageById(string id)
        {
            return System.Array.Find(languages, t => t.id == id);
        }
        /// <summary>
        /// A linear search that returns the first match or null, so with duplicate ids the later
        /// entries are never returned.
        /// </summary>
        public Translation GetTranslationById(string id)
        {
            return System.Array.Find(translations, t => t.id == id);
        }
        public string GetVersion()
        {
            return version;
        }
        public LangConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    version = _input.ReadString();
                    break;
                case 2:
                    minimumClientVersion = _input.ReadString();
                    break;
                case 3:
                    maximumClientVersion = _input.ReadString();
                    break;
                case 4:
                    {
                        // Keys 4 and 5 each replace their whole array.
                        languages = (Language[])_input.ReadObjects(typeof(Language));
                        break;
                    }
                case 5:
                    {
                        translations = (Translation[])_input.ReadObjects(typeof(Translation));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // An empty version is not written; after reading, it comes back as the initializer "".
            if (!string.IsNullOrEmpty(version))
            {
                _output.Write(1, version);
            }

            if (!string.IsNullOrEmpty(minimumClientVersion))
            {
                _output.Write(2, minimumClientVersion);
            }

            if (!string.IsNullOrEmpty(maximumClientVersion))
            {
                _output.Write(3, maximumClientVersion);
            }

            // Arrays are written whenever non-null, even when empty.
            if (languages != null)
            {
                _output.Write(4, languages);
            }

            if (translations != null)
            {
                _output.Write(5, translations);
            }

        }
    }


}
