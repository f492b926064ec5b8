using UnityEngine;

/// <summary>
/// Small jobs on game objects that may be missing (unwired in a prefab): showing, hiding, clearing out.
/// </summary>
public static class GameObjectUtils
{
    public static void SetActiveIfExists(this GameObject gameObject, bool active)
    {
        if (gameObject != null && gameObject.activeSelf != active)
        {
            gameObject.SetActive(active);
        }
    }

    public static void SetActiveIfExists(this Component component, bool active)
    {
        if (component != null)
        {
            SetActiveIfExists(component.gameObject, active);
        }
    }

    public static void SetAllActive(bool active, GameObject[] gameObjects)
    {
        if (gameObjects != null)
        {
            foreach (GameObject gameObject in gameObjects)
            {
                SetActiveIfExists(gameObject, active);
            }
        }
    }

    /// <summary>
    /// Takes the children off the parent at once and destroys them (at the end of the frame, or now if immediate).
    /// </summary>
    public static void DestroyChildren(this Transform parent, bool immediate = false)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject child = parent.GetChild(i).gameObject;
            child.transform.SetParent(null);
            if (immediate)
            {
                Object.DestroyImmediate(child);
            }
            else
            {
                Object.Destroy(child);
            }
        }
    }

    public static void DestroyChildren(this GameObject gameObject, bool immediate = false)
    {
        gameObject.transform.DestroyChildren(immediate);
    }

    public static T AddMissingComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The names from the root down to the object: "RootUI/Dialogs/ShopMenu".
    /// </summary>
    public static string GetHierarchicalPath(GameObject gameObject)
    {
        string path = gameObject.name;
        for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }
}
