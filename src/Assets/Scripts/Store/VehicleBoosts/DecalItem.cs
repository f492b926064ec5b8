/*
 * Renders one decal tile for a vehicle livery slot. Setup shows the backgrounds matching the slot
 * and loads the icon from the vehicle template's livery entry for that slot. SetState turns on
 * exactly one of four state roots.
 */
using com.torvinex.utils;
using UnityEngine;
using UnityEngine.UI;

public class DecalItem : MonoBehaviour {

    /// <summary>
    /// Locked is 0, so it is the default value for this enum.
    /// </summary>
    public enum State {
        Locked = 0, 
        AvailableSuggested, 
        AvailableBackground, 
        Selected
    }

    [SerializeField] private GameObject selectedRoot;
    [SerializeField] private GameObject availableSuggestedRoot;
    [SerializeField] private GameObject availableBackgroundRoot;
    [SerializeField] private GameObject lockedRoot;
    [SerializeField] private Image icon;
    [SerializeField] private DecalBackground[] decalBackgrounds;

    public ButtonSymbol Button;

    public com.torvinex.pangolin.config.LiverySlot Livery { get; private set; }

    private com.torvinex.pangolin.config.VehicleTemplate vehicleTemplate;

    public void Setup(com.torvinex.pangolin.config.VehicleTemplate vehicleTemplate, com.torvinex.pangolin.config.VehicleLiveryTemplate livery) {
        // A null livery maps to LiverySlot.None, which is then used to match backgrounds and the
        // icon.
        this.Livery = livery != null? livery.slot : com.torvinex.pangolin.config.LiverySlot.None;
        this.vehicleTemplate = vehicleTemplate;

        // All non-matching backgrounds are hidden before the matching ones are shown. This way, an
        // object listed under both a matching and a non-matching slot ends up active.
        if (decalBackgrounds != null) {
            foreach (var db in decalBackgrounds) {
                if(db.slot != Livery) {
                    GameObjectUtils.SetActiveIfExists(db.background, false);
                }
            }
            foreach (var db in decalBackgrounds) {
                if(db.slot == Livery) {
                    GameObjectUtils.SetActiveIfExists(db.background, true);
                }
            }
        }

        // Takes the vehicle's livery entry for this slot. If there is no image, no match or an
        // empty icon path, the image keeps whatever sprite it already had.
        var iconTemplate = ArrayUtils.Find(vehicleTemplate.liveries, l => l.slot == Livery);
        if(icon && iconTemplate != null && !string.IsNullOrEmpty(iconTemplate.icon)) {
            ResourceCache.LoadSpriteIntoImage(iconTemplate.icon, icon);
        }
    }

    /// <summary>
    /// Each root is compared against one state, so exactly one root is active afterwards.
    /// </summary>
    public void SetState(State state) {
        GameObjectUtils.SetActiveIfExists(selectedRoot, state == State.Selected);
        GameObjectUtils.SetActiveIfExists(availableBackgroundRoot, state == State.AvailableBackground);
        GameObjectUtils.SetActiveIfExists(availableSuggestedRoot, state == State.AvailableSuggested);
        GameObjectUtils.SetActiveIfExists(lockedRoot, state == State.Locked);
    }

    /// <summary>
    /// Links a livery slot to the background object shown for it.
    /// </summary>
    [System.Serializable]
    internal class DecalBackground {
        [SerializeField] internal com.torvinex.pangolin.config.LiverySlot slot;
        [SerializeField] internal GameObject background;
    }
}
