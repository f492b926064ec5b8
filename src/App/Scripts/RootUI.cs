using System.Collections.Generic;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.unityui;
using com.torvinex.utils;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The root of the game's UI, kept from scene to scene. Its layers, back to front: the underlay (backgrounds, world
/// trackers), the dialogs, the HUD, the overlay (views kept up over the menus) and the transitions. A scene load takes
/// away what belongs to the scene left behind: the dialogs, the HUD and the underlay.
/// </summary>
public class RootUI : MonoBehaviour
{
    public RectTransform UnderlayLayer;
    public RectTransform DialogLayer;
    public RectTransform HudLayer;
    public RectTransform OverlayLayer;
    public RectTransform TransitionLayer;

    public GameObjectPool Pool;

    private readonly List<SAUITransition> randomTransitions = new List<SAUITransition>();

    public SADialogStack Dialogs { get; private set; }

    public SAUITransitionManager Transitions { get; private set; }

    public UIStates ActiveUIState { get; set; }

    protected void Awake()
    {
        DontDestroyOnLoad(transform.root.gameObject);
        Dialogs = new SADialogStack(DialogLayer);
        Transitions = new SAUITransitionManager(TransitionLayer);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    protected void Update()
    {
        Transitions.Update();

        if (Input.GetKeyDown(KeyCode.Escape) && Dialogs.CurrentDialog != null)
        {
            Dialogs.CurrentDialog.CloseFromEscKey();
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode != LoadSceneMode.Single)
        {
            return;
        }
        Dialogs.Clear();
        foreach (Transform layer in new Transform[] { UnderlayLayer, DialogLayer, HudLayer })
        {
            for (int i = layer.childCount - 1; i >= 0; i--)
            {
                GameObject child = layer.GetChild(i).gameObject;
                child.SetActive(false);
                Destroy(child);
            }
        }
    }

    public T AddDialogPrefab<T>(T prefab) where T : SABaseDialog
    {
        return InitDialogs(Dialogs.AddDialogPrefab(prefab));
    }

    public T AddPrefabToHud<T>(T prefab) where T : Object
    {
        return AddPrefabToLayer(prefab, HudLayer);
    }

    public T AddPrefabToUnderlay<T>(T prefab) where T : Object
    {
        return AddPrefabToLayer(prefab, UnderlayLayer);
    }

    public T AddPrefabToLayer<T>(T prefab, Transform layer) where T : Object
    {
        T spawned = Instantiate(prefab, layer, false);
        Logger.LogCh("UI", "Added", spawned.name, "to", layer.name);
        return InitDialogs(spawned);
    }

    /// <summary>
    /// Hands the dialogs and HUDs of what was spawned the root they live under.
    /// </summary>
    private T InitDialogs<T>(T spawned) where T : Object
    {
        Component spawnedComponent = spawned as Component;
        GameObject spawnedObject = spawnedComponent != null ? spawnedComponent.gameObject : spawned as GameObject;
        if (spawnedObject != null)
        {
            foreach (BaseDialog dialog in spawnedObject.GetComponentsInChildren<BaseDialog>(true))
            {
                dialog.Init(this);
            }
        }
        return spawned;
    }

    public void RegisterRandomTransition(SAUITransition transition)
    {
        randomTransitions.Add(transition);
    }

    /// <summary>
    /// Shows one of the random transitions, else the default one.
    /// </summary>
    public SAUITransitionLock ShowRandomTransition()
    {
        SAUITransition transition = randomTransitions.Count > 0 ? randomTransitions[Random.Range(0, randomTransitions.Count)] : null;
        return Transitions.Show(transition);
    }

    /// <summary>
    /// Where a world position shows on the screen, as a position anchored at the middle of the screen.
    /// </summary>
    public static Vector2 WorldToScreenAnchor(Vector3 worldPosition, Camera camera)
    {
        Vector3 screen = camera.WorldToScreenPoint(worldPosition);
        return new Vector2(screen.x - Screen.width * 0.5f, screen.y - Screen.height * 0.5f);
    }
}
