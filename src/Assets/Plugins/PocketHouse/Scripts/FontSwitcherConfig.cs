/// <summary>
/// The font set that the UI's texts use, chosen by language.
/// </summary>
public class FontSwitcherConfig
{
    public static readonly FontSwitcherConfig Instance = new FontSwitcherConfig();

    public string CurrentSet { get; private set; }

    public void SetSet(string language)
    {
        CurrentSet = language;
    }
}
