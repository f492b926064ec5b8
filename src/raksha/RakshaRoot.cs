using System;
using System.Collections.Generic;

namespace raksha
{
    /// <summary>
    /// The root that raksha items of loaded configs belong to: it holds each loaded database (a GameConfig, a
    /// LangConfig, ...) by its type, and items find the items they refer to by id through it.
    /// </summary>
    public class RakshaRoot
    {
        private readonly Dictionary<Type, RakshaItem> _databases = new Dictionary<Type, RakshaItem>();

        public T GetDb<T>() where T : RakshaItem
        {
            RakshaItem db;
            _databases.TryGetValue(typeof(T), out db);
            return (T)db;
        }

        public void SetDb(RakshaItem db)
        {
            _databases[db.GetType()] = db;
        }
    }
}
