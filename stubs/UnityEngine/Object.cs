// Stands in for the Unity engine: the base of every engine object, with Unity's "destroyed equals null" rule.
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private int id;
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            if (id == 0) id = ++nextId;
            return id;
        }

        // Instantiate's copy of an asset (a material, a texture, ...).
        internal virtual Object CopyAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = 0;
            copy.name = name + "(Clone)";
            return copy;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Two distinct destroyed objects are unequal here, though == calls them equal; Unity's
        /// Equals treats both as null, as its == does, and returns true.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static void Destroy(Object obj)
        {
            if (obj) Scene.DestroyLater(obj);
        }


        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }


        public static void DestroyImmediate(Object obj)
        {
            if (obj) Scene.DestroyNow(obj);
        }


        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keptOnLoad = true;
        }






        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, position, rotation);
        }


        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object found in Scene.FindAll(typeof(T))) return (T)found;
            return null;
        }



    }
}
