/// <summary>
/// What the CMS needs of a config handle: the config's name and version, the variant to fetch, and where new bytes go.
/// </summary>
public abstract class ConfigHandleBase
{
    public abstract string Name { get; }

    public abstract string Version { get; }

    public virtual string PreferredVariant
    {
        get { return null; }
    }

    public abstract void Save(byte[] bytes);

    public abstract void Set(byte[] bytes);
}
