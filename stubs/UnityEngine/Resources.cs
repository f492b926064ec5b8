// Stands in for the Unity engine: loading from the game's Resources folder (src/Assets/Resources, copied beside
// the build output as Resources/).
// - TextAsset: a .txt, .bytes or .json file of that path.
// - Art (Sprite, Texture2D, Material, ...): a blank placeholder named after the path.
// - A prefab: the file "<path>.prefab.txt" names the component types on its root object, one a line (blank lines
//   and lines starting with # are skipped); each is looked up by its full or plain name in the loaded assemblies.
//   "Child/Type" (or "Child/Grandchild/Type") puts the component on that child of the root, made when first named.
//   A line "Type.member = value" sets a field or property of that component as the prefab would: the value is true,
//   false, a number, an enum member's name, null (a reference the prefab leaves empty), another component of the
//   prefab ("Type" or "Child/Type"), which it then points at (at its object for a game object member), another
//   prefab ("<path>.prefab"), or, for serialized data (an array or a serializable class), its JSON.
//   "Type.items[i].member = value" sets a member of that item of the component's array or list.
//   The game's script assemblies beside the build output are loaded when a type is looked up, as the engine loads
//   them all before any scene.
//   Loaded by type with no such file, a prefab is a blank object carrying the component asked for.
//   A prefab's sprite renderers show its art: a blank sprite.
// Prefabs are wired as their scripts' serialized fields would be, and stay out of the scene until instantiated.
// Each path loads once; later loads hand back the same asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only these three extensions are read as text; Unity also imports .xml, .csv, .html and
        /// other text files as TextAssets.
        /// </summary>
        private static readonly string[] TextExtensions = { ".txt", ".bytes", ".json" };
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab)
            {
                GameObject prefab = LoadPrefab(path, type);
                if (prefab == null) return type == typeof(Object) ? LoadText(path) : null;
                if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
                return prefab.GetComponent(type);
            }
            if (type == typeof(TextAsset)) return LoadText(path);
            // Art always comes back here, as a blank placeholder, even where no file exists; Unity
            // returns null for a missing path.
            return LoadArt(path, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Always empty here; Unity returns every asset of type T found under the folder path.
            return new T[0];
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here; Unity frees assets that are no longer referenced.
            return new AsyncOperation();
        }

        private static GameObject LoadPrefab(string path, Type type)
        {
            string key = "prefab:" + path;
            if (loaded.TryGetValue(key, out Object cached))
            {
                var go = (GameObject)cached;
                if (typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) == null && !File.Exists(PrefabFile(path)))
                {
                    go.AddComponentQuietly(type);
                    Wiring.FillTree(go);
                }
                return go;
            }
            string file = PrefabFile(path);
            GameObject prefab;
            if (File.Exists(file))
            {
                prefab = new GameObject(Path.GetFileName(path), false, false);
                var settings = new List<string>();
                foreach (string line in File.ReadAllLines(file))
                {
                    string name = line.Trim();
                    if (name.Length == 0 || name.StartsWith("#")) continue;
                    if (name.Contains('=')) settings.Add(name);
                    else Holder(prefab, ref name).AddComponentQuietly(FindType(name, file));
                }
                foreach (string setting in settings) Set(prefab, setting, file);
            }
            else if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
            {
                prefab = new GameObject(Path.GetFileName(path), false, false);
                if (type != typeof(GameObject)) prefab.AddComponentQuietly(type);
            }
            else
            {
                return null;
            }
            foreach (SpriteRenderer renderer in prefab.GetComponents<SpriteRenderer>())
            {
                if (renderer.sprite == null) renderer.sprite = new Sprite(Path.GetFileName(path));
            }
            Wiring.FillTree(prefab);
            loaded[key] = prefab;
            return prefab;
        }

        // "Type.member = value" on the prefab's root.
        private static void Set(GameObject prefab, string setting, string file)
        {
            string target = setting.Substring(0, setting.IndexOf('=')).Trim();
            string text = setting.Substring(setting.IndexOf('=') + 1).Trim();
            int bracket = target.IndexOf('[');
            string path = bracket > 0 ? target.Substring(0, bracket) : target;
            int dot = path.LastIndexOf('.');
            object component = dot > 0 ? Find(prefab, path.Substring(0, dot), file) : null;
            if (component == null) throw new InvalidDataException(file + ": nothing on the prefab to set in " + setting);
            string member = path.Substring(dot + 1);
            if (bracket > 0)
            {
                // "Type.items[i].member": a member of that item of the component's array or list.
                int close = target.IndexOf(']');
                Member(component, member, out FieldInfo items, out _);
                component = ((System.Collections.IList)items.GetValue(component))[int.Parse(target.Substring(bracket + 1, close - bracket - 1))];
                member = target.Substring(close + 2);
            }
            Member(component, member, out FieldInfo field, out PropertyInfo property);
            Type type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
            if (type == null) throw new InvalidDataException(file + ": no member " + member + " in " + setting);
            object value;
            if (text == "null") value = null;
            else if (type == typeof(bool)) value = bool.Parse(text);
            else if (type.IsPrimitive) value = Convert.ChangeType(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture), type);
            else if (type.IsEnum) value = Enum.Parse(type, text);
            else if (text.StartsWith("[") || text.StartsWith("{")) value = System.Text.Json.JsonSerializer.Deserialize(text, type, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
            else if (text.EndsWith(".prefab")) value = Load(text.Substring(0, text.Length - ".prefab".Length), type);
            else value = Find(prefab, text, file);
            if (type == typeof(GameObject) && value is Component holder) value = holder.gameObject;
            if (field != null) field.SetValue(component, value);
            else property.SetValue(component, value);
            if (value == null) Wiring.LeaveEmpty(component, member);
        }

        private static void Member(object target, string member, out FieldInfo field, out PropertyInfo property)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            field = null;
            property = null;
            for (Type t = target.GetType(); t != null && field == null && property == null; t = t.BaseType)
            {
                field = t.GetField(member, any);
                property = field == null ? t.GetProperty(member, any) : null;
            }
        }

        // "Type" or "Child/Type": the component of that type on the root or on that child.
        private static Component Find(GameObject prefab, string name, string file)
        {
            return Holder(prefab, ref name).GetComponent(FindType(name, file));
        }

        // The object that "Child/Type" names (the root for a plain "Type"), made when first named; name is left as the type.
        private static GameObject Holder(GameObject prefab, ref string name)
        {
            int slash = name.LastIndexOf('/');
            GameObject holder = prefab;
            if (slash < 0) return holder;
            foreach (string part in name.Substring(0, slash).Split('/'))
            {
                Transform child = holder.transform.children.Find(t => t.gameObject.name == part);
                if (child == null)
                {
                    child = new GameObject(part, false, false).transform;
                    child.Reparent(holder.transform, false);
                }
                holder = child.gameObject;
            }
            name = name.Substring(slash + 1);
            return holder;
        }

        private static string PrefabFile(string path)
        {
            return Path.Combine(Folder, path + ".prefab.txt");
        }

        private static bool scriptsLoaded;

        private static Type FindType(string name, string file)
        {
            Type[] matches = ComponentTypes(name);
            if (matches.Length == 0 && !scriptsLoaded)
            {
                scriptsLoaded = true;
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
                }
                matches = ComponentTypes(name);
            }
            Type exact = matches.FirstOrDefault(t => t.FullName == name);
            if (exact != null) return exact;
            if (matches.Length != 1) throw new InvalidDataException(file + ": " + (matches.Length == 0 ? "no component type " : "more than one component type ") + name);
            return matches[0];
        }

        private static Type[] ComponentTypes(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
                .ToArray();
        }

                private static TextAsset LoadText(string path)
        {
            string key = "text:" + path;
            if (loaded.TryGetValue(key, out Object cached)) return (TextAsset)cached;
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(Folder, path + ext);
                if (!File.Exists(file)) continue;
                var asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                loaded[key] = asset;
                return asset;
            }
            return null;
        }

        private static Object LoadArt(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached)) return cached;
            string name = Path.GetFileName(path);
            Object art;
            if (type == typeof(Sprite)) art = new Sprite(name);
            else if (type == typeof(Material)) art = new Material(name);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) art = new Texture2D(100, 100) { name = name };
            else art = (Object)Activator.CreateInstance(type, true);
            art.name = name;
            loaded[key] = art;
            return art;
        }

        internal static void Clear()
        {
            loaded.Clear();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }
}
