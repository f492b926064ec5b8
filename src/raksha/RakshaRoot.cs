namespace raksha
{
    /// <summary>
    /// The root that raksha items of one loaded config belong to.
    /// </summary>
    public class RakshaRoot
    {
    }
}
