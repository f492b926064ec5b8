using System;
using UnityEngine;

/// <summary>
/// Objects shown together under a name; of a set of groups, only the one named is shown.
/// </summary>
[Serializable]
public class NamedEnableGroup
{
    public string Name;
    public GameObject[] Objects;

    /// <summary>
    /// Hides every group's objects, then shows those of the groups with the name.
    /// </summary>
    public static void Setup(NamedEnableGroup[] groups, string name)
    {
        foreach (NamedEnableGroup group in groups)
        {
            group.SetActive(false);
        }
        foreach (NamedEnableGroup group in groups)
        {
            if (group.Name == name)
            {
                group.SetActive(true);
            }
        }
    }

    private void SetActive(bool active)
    {
        foreach (GameObject groupObject in Objects)
        {
            groupObject.SetActiveIfExists(active);
        }
    }
}
