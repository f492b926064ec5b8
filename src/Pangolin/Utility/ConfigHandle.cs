using System;
using System.IO;
using UnityEngine;
using raksha;

namespace Pangolin.Utility
{
    /// <summary>
    /// Holds one config: the copy cached under Application.persistentDataPath when there is one and the handler takes
    /// it, else the copy baked into Resources. The current copy is the database of its root, through which the items
    /// of the config find the items they refer to.
    /// </summary>
    public abstract class ConfigHandle<T> : ConfigHandleBase where T : RakshaItem, VersionedRakshaItem
    {
        private readonly RakshaRoot _root;
        private readonly RakshaRoot _bakedRoot;
        private T _data;
        private T _bakedConfig;

        public event Action ConfigChanged = delegate { };

        protected ConfigHandle(RakshaRoot root, RakshaRoot bakedRoot)
        {
            _root = root;
            _bakedRoot = bakedRoot;
            Load();
        }

        public override string Name
        {
            get { return typeof(T).Name; }
        }

        public T Data
        {
            get { return _data; }
        }

        public T BakedConfig
        {
            get
            {
                if (_bakedConfig == null)
                {
                    var asset = Resources.Load<TextAsset>(GetBakedResourcePath());
                    _bakedConfig = asset.bytes.FromBytes<T>();
                    if (_bakedRoot != _root)
                    {
                        _bakedRoot.SetDb(_bakedConfig);
                    }
                }
                return _bakedConfig;
            }
        }

        public override string Version
        {
            get { return _data.GetVersion(); }
        }

        public abstract string GetBakedResourcePath();

        protected virtual bool IsCacheExpired()
        {
            return false;
        }

        public string GetCachePath()
        {
            return Path.Combine(Application.persistentDataPath, Name + ".bytes");
        }

        /// <summary>Keeps the config's bytes as the cached copy that the next start loads.</summary>
        public override void Save(byte[] bytes)
        {
            File.WriteAllBytes(GetCachePath(), bytes);
        }

        /// <summary>Makes the config in the bytes the current one.</summary>
        public override void Set(byte[] bytes)
        {
            SetData(bytes.FromBytes<T>());
        }

        public void DeleteCached()
        {
            File.Delete(GetCachePath());
        }

        public void Reload()
        {
            Load();
        }

        private void Load()
        {
            _data = null;
            string path = GetCachePath();
            if (File.Exists(path))
            {
                // Set drops a copy that the handler finds incompatible
                Set(File.ReadAllBytes(path));
                if (_data != null && IsCacheExpired())
                {
                    DeleteCached();
                    _data = null;
                }
            }

            if (_data == null)
            {
                SetData(BakedConfig);
            }
        }

        private void SetData(T data)
        {
            _data = data;
            _root.SetDb(data);
            ConfigChanged();
        }
    }
}
