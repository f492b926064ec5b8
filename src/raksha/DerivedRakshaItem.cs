namespace raksha
{
    /// <summary>
    /// Marks an item whose fields may be those of a derived type, picked when it is read (see ReadAndCreate).
    /// </summary>
    public interface DerivedRakshaItem
    {
    }
}
