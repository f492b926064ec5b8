/*
 * Lets the player pick a paint skin (spray cans) and a livery (decals) for the current garage
 * vehicle. Start subscribes to profile events and the vehicle selector. Setup then builds the can
 * and decal buttons, and UpdateStates marks each one selected, new, available or locked, hiding
 * cans whose skin lacks the active livery. A click writes the choice to the profile's garage and
 * calls SetActive, which restarts the UpdateActiveSkins coroutine. When the livery rank changes,
 * that coroutine slides the cans out, restates them and slides them back in from the other side.
 */
#pragma warning disable 649

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using DG.Tweening;
using UnityEngine;


#pragma warning restore 649

public class PaintJobPanel : MonoBehaviour, ITabContent
{
    [SerializeField]
    private SprayCanItem sprayCanPrefab;

    [SerializeField]
    private DecalItem decalPrefab;

    [SerializeField]
    private RectTransform sprayCanSelector;

    [SerializeField]
    private RectTransform decalSelector;

    /// <summary>
    /// Assigned in Start before any other method here reads it.
    /// </summary>
    private PlayerProfile profile;

    /// <summary>
    /// Played when going from livery D or C to A or B
    /// </summary>
    [SerializeField]
    private UIAnimSequence paintCansOutToLeft;
    /// <summary>
    /// Played when going from livery A or B to C or D
    /// </summary>
    [SerializeField]
    private UIAnimSequence paintCansOutToRight;

    /// <summary>
    /// Played when going from livery A or B to C or D
    /// </summary>
    [SerializeField]
    private UIAnimSequence paintCansInFromLeft;
    /// <summary>
    /// Played when going from livery D or C to A or B
    /// </summary>
    [SerializeField]
    private UIAnimSequence paintCansInFromRight;


    [SerializeField]
    private VehicleSelector vehicleSelector;
    /// <summary>
    /// Its liveries list supplies the decal buttons.
    /// </summary>
    private VehicleTemplate vehicleTemplate;

    [SerializeField]
    private GameObject allLockedObject;

    /// <summary>
    /// Livery the cans are filtered by in UpdateStates. It is set from the profile's current
    /// vehicle and by SetActive.
    /// </summary>
    private LiverySlot activeLivery;
    private SkinConfig activeSkin;

    private readonly List<SprayCanItem> sprayCanUis = new List<SprayCanItem>();
    private readonly List<DecalItem> decalUis = new List<DecalItem>();

    /// <summary>
    /// Handle of the running UpdateActiveSkins coroutine, so SetActive can stop it before starting
    /// another.
    /// </summary>
    private Coroutine movingPaintCansTask;

    /// <summary>
    /// Tweens of the running out and in animations. Each is non-null only while its animation
    /// plays, and UpdateActiveSkins starts no new out animation while either is set.
    /// </summary>
    private Sequence outSequence;
    private Sequence inSequence;
    /// <summary>
    /// The animation pair picked by the last rank change. It is kept as is when the rank does not
    /// change.
    /// </summary>
    private UIAnimSequence outAnimSequence;
    private UIAnimSequence inAnimSequence;

    /// <summary>
    /// Set by TabContentActivated. Nothing in this class clears it again.
    /// </summary>
    private bool tabWasActivated;

    private void Start()
    {
        var bus = App.Instance.ProfileUtil.CurrentProfileBus;
        bus.AddListener<CurrentVehicleSkinChanged>(HandleSkinChanged, gameObject);
        bus.AddListener<SkinUnlockedEvent>(HandleSkinUnlocked, gameObject);

        profile = App.Instance.Profile;
        // Runs after profile is assigned, because SetVehicleTemplate reads profile.
        SetVehicleTemplate(profile.Garage.GetCurrentVehicleTemplate());
        vehicleSelector.OnVehicleFocused.AddListener(HandleVehicleChanged);
        // Setup must come first, since UpdateStates walks the lists that Setup fills.
        Setup();
        UpdateStates();
    }

    private void OnDisable()
    {
        if (tabWasActivated)
        {
            // Marks skins as seen only if the tab was opened at some point.
            App.Instance.Profile.Skins.SetSeenSkins();
        }
    }

    public void TabContentActivated()
    {
        tabWasActivated = true;
    }

    public void TabContentDisabled()
    {
    }

    void SetVehicleTemplate(VehicleTemplate newVehicleTemplate)
    {
        vehicleTemplate = newVehicleTemplate;
        // activeLivery and activeSkin come from the profile's current vehicle, not from the
        // template passed in.
        if (profile != null && profile.Garage.CurrentVehicle != null)
        {
            activeLivery = profile.Garage.CurrentVehicle.CurrentLivery;
            activeSkin = GameConfigHandler.Instance.Data.GetSkinConfigById(profile.Garage.CurrentVehicle.CurrentSkin);
        }
    }

    void HandleVehicleChanged(VehicleTemplate vehicleTemplate)
    {
        SetVehicleTemplate(vehicleTemplate);
        Setup();
        UpdateStates();
    }

    void Setup()
    {
        var playerSkins = profile.Skins;

        if (decalPrefab && decalSelector)
        {
            // The list is cleared along with the children, so UpdateStates never touches destroyed
            // buttons.
            decalUis.Clear();
            decalSelector.gameObject.DestroyChildren();
            foreach (var livery in vehicleTemplate.liveries)
            {
                AddLivery(vehicleTemplate, livery);
            }
        }

        // ToArray makes a separate array, so sorting leaves the profile's unlocked-skin collection
        // in its own order.
        var allSkins = playerSkins.UnlockedSkins.ToArray();
        if (sprayCanPrefab && sprayCanSelector)
        {
            sprayCanUis.Clear();
            sprayCanSelector.gameObject.DestroyChildren();
            SortSkins(allSkins);
            for (var i = 0; i < allSkins.Length; i++)
            {
                SkinConfig skin = allSkins[i];
                SprayCanItem spray = Instantiate(sprayCanPrefab);
                spray.transform.SetParent((Transform)sprayCanSelector, false);
                spray.Setup(skin);
                // skin is declared inside the loop, so each click closure captures its own skin.
                spray.Button.SetOnClick(() => { SetSelectedSkin(skin); });
                sprayCanUis.Add(spray);
            }
        }
    }

    /// <summary>
    /// Sorts input skins, first by colour count, then by the hue of the first differing colour,
    /// then by skin id
    /// </summary>
    private static void SortSkins(SkinConfig[] allSkins)
    {
        Array.Sort(allSkins, (SkinConfig a, SkinConfig b) =>
        {
            // Fewer colours sort first: two colours against three gives -1. Only hue is compared
            // in the loop, so colours that differ only in saturation or brightness tie and the
            // next index is tried. Example: [red, blue] against [red, green] gives 0 for red, then
            // blue (hue ≈ 0.67) against green (≈ 0.33) gives 1, so the second skin sorts first.
            var result = a.colours.Length - b.colours.Length;

            for (var i = 0; 0 == result && i < a.colours.Length && i < b.colours.Length; ++i)
            {
                var c1 = a.colours[i].GetColorFromHexString();
                var c2 = b.colours[i].GetColorFromHexString();

                float h1, s1, v1;
                Color.RGBToHSV(c1, out h1, out s1, out v1);
                float h2, s2, v2;
                Color.RGBToHSV(c2, out h2, out s2, out v2);
                result = h1.CompareTo(h2);
            }

            if (0 == result)
            {
                // The ordinal id comparison gives a fixed order when all colours tie.
                result = string.Compare(a.id, b.id, StringComparison.Ordinal);
            }
            return result;
        });
    }

    /// <summary>
    /// Sorts input skins, first by unlocked status, then by the hue of the first differing colour,
    /// then by skin id
    /// </summary>
    private static void SortSkins(SkinConfig[] allSkins, SkinConfig[] unlockedSkins)
    {
        Array.Sort(allSkins, (SkinConfig a, SkinConfig b) =>
        {
            var aIsUnlocked = ArrayUtils.Contains(unlockedSkins, a);
            var bIsUnlocked = ArrayUtils.Contains(unlockedSkins, b);

            // bool orders false before true, so comparing b to a puts unlocked skins first. If a
            // is unlocked and b is not, false.CompareTo(true) is -1. This overload has no
            // colour-count step, and its loop stops at the shorter colour list.
            var result = bIsUnlocked.CompareTo(aIsUnlocked);

            for (var i = 0; 0 == result && i < a.colours.Length && i < b.colours.Length; ++i)
            {
                var c1 = a.colours[i].GetColorFromHexString();
                var c2 = b.colours[i].GetColorFromHexString();

                float h1, s1, v1;
                Color.RGBToHSV(c1, out h1, out s1, out v1);
                float h2, s2, v2;
                Color.RGBToHSV(c2, out h2, out s2, out v2);
                result = h1.CompareTo(h2);
            }

            if (0 == result)
            {
                result = string.Compare(a.id, b.id, StringComparison.Ordinal);
            }
            return result;
        });
    }

    private void AddLivery(VehicleTemplate vehicleTemplate, VehicleLiveryTemplate livery)
    {
        var decal = Instantiate(decalPrefab);
        decal.transform.SetParent((Transform)decalSelector, false);
        decal.Setup(vehicleTemplate, livery);
        // A null livery entry maps to LiverySlot.None.
        decal.Button.SetOnClick(() => { SetSelectedLivery(livery != null ? livery.slot : LiverySlot.None); });
        decalUis.Add(decal);
    }

    void HandleSkinUnlocked(SkinUnlockedEvent newSkinConfig)
    {
        // A new skin needs a new can, so the lists are rebuilt rather than only restated.
        Setup();
        UpdateStates();
    }

    void HandleSkinChanged(CurrentVehicleSkinChanged ev)
    {
        // Reads the choice back from the profile, so the animation reflects the stored skin and
        // livery.
        SetActive(profile.Garage.GetActiveSkin(), profile.Garage.GetActiveLivery());
    }

    void UpdateStates()
    {
        var currentSkin = profile.Garage.CurrentVehicle.CurrentSkin;
        var currentVehicleInfo = profile.Garage.GetCurrentVehicleTemplate();
        // An empty stored skin falls back to the vehicle's default, and LiverySlot.None falls back
        // to its default livery, so one item is marked selected.
        if (string.IsNullOrEmpty(currentSkin))
        {
            currentSkin = currentVehicleInfo.defaultSkin_id;
        }
        var currentActiveLiver = profile.Garage.CurrentVehicle.CurrentLivery;
        if (currentActiveLiver == LiverySlot.None)
        {
            currentActiveLiver = currentVehicleInfo.defaultLivery;
        }
        var unlockedLiveryMask = profile.Skins.GetUnlockedLiveriesMask();

        var allLocked = true;
        foreach (var spray in sprayCanUis)
        {
            SprayCanItem.State state;
            // The selected check comes first, so the current skin shows as selected even when it
            // is also in the unlocked set.
            if (spray.Skin.id == currentSkin) // selected
            {
                if (profile.Skins.UnseenSkins.Contains(spray.Skin))
                {
                    state = SprayCanItem.State.NewAndSelected;
                }
                else
                {
                    state = SprayCanItem.State.Selected;
                }

            }
            else if (profile.Skins.UnlockedSkins.Contains(spray.Skin)) // unlocked
            {
                if (profile.Skins.UnseenSkins.Contains(spray.Skin))
                {
                    state = SprayCanItem.State.NewlyAvailable;
                }
                else
                {
                    state = SprayCanItem.State.Available;
                }
            }
            else
            {
                state = SprayCanItem.State.Locked;
            }
            spray.SetState(state);

            // Bit n of skin.liveries marks support for livery slot n. Example: activeLivery slot 2
            // tests 1 << 2 = 4, and liveries 5 (binary 101) gives 5 & 4 = 4, so the can is shown.
            var isValid = 0 != (spray.Skin.liveries & (1 << (int)activeLivery));
            GameObjectUtils.SetActiveIfExists(spray, isValid);
            if (isValid)
            {
                allLocked = false;
            }
        }

        // The all-locked notice appears when no can is visible, including when there are no cans
        // at all.
        GameObjectUtils.SetActiveIfExists(allLockedObject, allLocked);

        foreach (var decal in decalUis)
        {
            DecalItem.State state;
            if (currentActiveLiver == decal.Livery)
            {
                state = DecalItem.State.Selected;
            }
            else if (0 != ((1 << (int)decal.Livery) & unlockedLiveryMask))
            {
                if (activeSkin != null && VehicleSpriteUtil.IsLiveryValid(activeSkin, decal.Livery))
                {
                    state = DecalItem.State.AvailableSuggested;
                }
                else
                {
                    state = DecalItem.State.AvailableBackground;
                }
            }
            else
            {
                state = DecalItem.State.Locked;
            }
            decal.SetState(state);
        }
    }

    void SetSelectedLivery(LiverySlot livery)
    {
        // Stored before SetActive, which reads the skin back from the profile.
        profile.Garage.SetActiveLivery(livery);
        SetActive(profile.Garage.GetActiveSkin(), livery);
    }

    void SetSelectedSkin(SkinConfig skin)
    {
        // Before the new skin is stored, the livery is moved to one the skin supports.
        if (!VehicleSpriteUtil.IsLiveryValid(skin, activeLivery))
        {
            // Our current livery isn't usable with this skin!
            // Set a new one (the first suitable one)
            for (var i = 0; i < 32; ++i)
            {
                if (0 != (skin.liveries & (1 << i)))
                {
                    var livery = (LiverySlot)i;
                    profile.Garage.SetActiveLivery(livery);
                    break;
                }
            }
        }
        profile.Garage.SetActiveSkin(skin);
        // Both values are read back after both setters, so SetActive gets the stored pair.
        SetActive(profile.Garage.GetActiveSkin(), profile.Garage.GetActiveLivery());
    }

    void SetActive(SkinConfig newSkinConfig, LiverySlot newActiveLivery)
    {
        // A stopped run can leave outSequence or inSequence set. The new run then waits on that
        // tween instead of starting another out animation.
        if (movingPaintCansTask != null)
        {
            Debug.Log("Cancelling coroutine");
            StopCoroutine(movingPaintCansTask);
        }
        // Captured before overwriting, so the coroutine can compare the old and new livery ranks.
        var previousLivery = activeLivery;
        activeSkin = newSkinConfig;
        activeLivery = newActiveLivery;
        movingPaintCansTask = StartCoroutine(UpdateActiveSkins(previousLivery, newActiveLivery));
    }

    IEnumerator UpdateActiveSkins(
        LiverySlot previousLivery,
        LiverySlot newLivery)
    {
        int rank0 = VehicleSpriteUtil.GetLiveryRank(previousLivery);
        int rank1 = VehicleSpriteUtil.GetLiveryRank(newLivery);
        // Moving to a higher rank sends the cans out to the left and brings them in from the
        // right; a lower rank does the reverse.
        if (rank0 < rank1)
        {
            outAnimSequence = paintCansOutToLeft;
            inAnimSequence = paintCansInFromRight;
        }
        else if(rank0 > rank1)
        {
            outAnimSequence = paintCansOutToRight;
            inAnimSequence = paintCansInFromLeft;
        }
        // Same-rank changes get no animation.
        if (rank0 != rank1 &&
            outAnimSequence != null &&
            outSequence == null &&
            inSequence == null)
        {
            outSequence = outAnimSequence.OnTriggerSequence();
            Debug.Log("Started " + outAnimSequence.SequenceTag + " @" + Time.time);
        }

        // Taken before outSequence is cleared below, so the in animation runs only after an out
        // animation.
        bool shouldRunInSequence = (outSequence != null);

        if(outSequence != null)
        {
            while (!outSequence.IsComplete())
            {
                yield return null;
            }
            Debug.Log("Finished out sequence @" + Time.time);
            // Resets the out animation once it has finished.
            outAnimSequence.Reset();
            outSequence = null;
        }
		// Restating happens between the two animations, so the cans return already filtered for
		// the new livery.
		UpdateStates();

        if (shouldRunInSequence && inAnimSequence != null)
        {
            inSequence = inAnimSequence.OnTriggerSequence();
            Debug.Log("Started " + inAnimSequence.SequenceTag + " @" + Time.time);
        }

        if (inSequence != null)
        {
            while (!inSequence.IsComplete())
            {
                yield return null;
            }
            Debug.Log("Finished in sequence @" + Time.time);
            inSequence = null;
        }
    }
}
