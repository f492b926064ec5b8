// Stands in for JBConsole's menu: the sub-menu the console has open, as a path.
public class JBCMenu
{
    internal string OpenPath = string.Empty;

    public void PopToRoot()
    {
        OpenPath = string.Empty;
    }
}
