namespace raksha
{
    /// <summary>
    /// Marks a config database that carries its own version.
    /// </summary>
    public interface VersionedRakshaItem
    {
        string GetVersion();
    }
}
