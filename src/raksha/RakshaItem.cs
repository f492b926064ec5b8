namespace raksha
{
    /// <summary>
    /// An item that belongs to a root: the database of a loaded config, through which it finds the items it refers to.
    /// </summary>
    public abstract class RakshaItem : ProtoItem
    {
        public static readonly RakshaRoot DefaultRoot = new RakshaRoot();

        public RakshaRoot Root { get; set; }

        protected RakshaItem() : this(DefaultRoot)
        {
        }

        protected RakshaItem(RakshaRoot root)
        {
            Root = root;
        }

        /// <summary>The database of the given type that this item's root holds.</summary>
        public T GetDb<T>() where T : RakshaItem
        {
            return Root.GetDb<T>();
        }
    }
}
