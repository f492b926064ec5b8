// Stands in for JBConsole, the in-game developer console: it holds the menu entries registered by their
// path ("account/Logout"), runs one by that path, and keeps the console's visibility and text size.
using System;
using System.Collections.Generic;

public class JBConsole
{
    public static readonly JBConsole instance = new JBConsole();

    private readonly Dictionary<string, Action> menus = new Dictionary<string, Action>();

    public bool Visible;
    public int BaseDPI = 100;
    public readonly JBCMenu Menu = new JBCMenu();

    public static void AddMenu(string name, Action callback)
    {
        instance.menus[name] = callback;
    }

    // Runs the entry at the path, as a click on it does (leaving its sub-menu open); false when there is none
    public static bool RunMenu(string name)
    {
        Action callback;
        if (!instance.menus.TryGetValue(name, out callback))
        {
            return false;
        }
        int slash = name.LastIndexOf('/');
        instance.Menu.OpenPath = slash < 0 ? string.Empty : name.Substring(0, slash);
        callback();
        return true;
    }
}
