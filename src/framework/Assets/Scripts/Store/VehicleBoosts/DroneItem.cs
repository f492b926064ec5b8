/*
 * Displays a drone card with its image, lock overlay, name and star count. Init fills it from a
 * bare template, which shows as locked, or from an owned drone profile. Setup can also be called
 * directly with explicit values, as the reward spinners do. From Start until OnDestroy, the card
 * listens for drone unlock and upgrade events and refreshes itself when an event concerns its own
 * template. The pool hooks do nothing.
 */
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using com.torvinex.utils;
using UnityEngine;
using UnityEngine.UI;

public class DroneItem : MonoBehaviour, IPoolableGameObject
{
    public Image DroneImage;
    public Image LockedImage;
    public Text Name;
    public Text NumStars;
    
    public DroneTemplate Template { get; private set; }
    public DroneProfileTO DroneProfileState { get; private set; }

    public PooledGameObject PooledObject { get; private set; }
    
    protected void Awake()
    {
        // Exposes the pooled-object component through PooledObject so the pool can manage this
        // card.
        this.PooledObject = gameObject.AddMissingComponent<PooledGameObject>();
    }

    protected void Start()
    {
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<com.torvinex.pangolin.events.DroneUnlockedEvent>(OnDroneUnlocked);
        App.Instance.Profile.Garage.OnDroneUpgraded.AddListener(OnDroneUpgraded);
    }

    protected void OnDestroy()
    {
        App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<com.torvinex.pangolin.events.DroneUnlockedEvent>(OnDroneUnlocked);
        App.Instance.Profile.Garage.OnDroneUpgraded.RemoveListener(OnDroneUpgraded);
    }

    private void OnDroneUnlocked(com.torvinex.pangolin.events.DroneUnlockedEvent e)
    {
        // On unlock, the owned profile is fetched only if the card has none yet; Refresh then
        // redraws the card without the lock.
        if (Template == e.DroneTemplate)
        {
            if (DroneProfileState == null)
            {
                DroneProfileState = GameConfigHandler.Instance.GetDroneIfOwned(App.Instance.Profile.Garage, e.DroneTemplate);
            }
            Refresh();
        }
    }

    private void OnDroneUpgraded(DroneTemplate template, UpgradeType type)
    {
        if (Template == template)
        {
            Refresh();
        }
    }

    internal void Init(DroneTemplate template)
    {
        // Clearing the profile makes Refresh treat the drone as locked.
        DroneProfileState = null;
        Template = template;
        Refresh();
    }

    internal void Init(DroneProfileTO profile)
    {
        DroneProfileState = profile;
        // The template is looked up by the id stored in the profile; a null profile leaves the
        // template null, and Refresh then hides the card.
        Template = DroneProfileState != null ? GameConfigHandler.Instance.GetDroneById(DroneProfileState.Template) : null;

        if (DroneProfileState != null)
        {
            Logger.InfoCh("config", "DroneItem getting drone " + DroneProfileState.Template + " from database " + GameConfigHandler.Instance.Data.GetHashCode() + ": " + Template.GetHashCode());
        }
        Refresh();
    }

    private void Refresh()
    {
        if (Template == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // The card counts as locked exactly when there is no owned profile.
        bool isLocked = (DroneProfileState == null);
        PlayerGarage garage = App.Instance.Profile.Garage;

        // Stars and level come from the template's first upgrade option, so the template needs at
        // least one.
        int stars = garage.GetStarLevel(DroneProfileState, Template.upgradeOptions[0].upgradeType);
        int level = garage.GetUpgradeLevel(DroneProfileState, Template.upgradeOptions[0].upgradeType);

        Setup(Template, stars, level, isLocked, false);
    }

    public void Setup(DroneTemplate template, int stars, int level, bool isLocked, bool isBlurry, Material material = null)
    {
        // Reactivates the object, since Refresh may have hidden it for a missing template.
        gameObject.SetActive(true);

        Template = template;

        if (this.LockedImage != null)
        {
            this.LockedImage.enabled = isLocked;
        }

        string path = template.prefab;

        // This seems slow right now but shouldn't be - everything is cached in RAM or video memory
        // pretty much all the time.
        SpriteRenderer sr = ResourceCache.Load<SpriteRenderer>(path);
        // If the prefab has no SpriteRenderer, the image is left unchanged, but the name and stars
        // are still set.
        if (sr != null)
        {
            if (isBlurry)
            {
                ResourceCache.LoadSpriteIntoImage(template.blurryImage, DroneImage);
            }
            else
            {
                SpriteRenderer customSr = sr.GetComponent<SpriteRenderer>();

                // A new Material is built from the given material or the prefab's shared one, so
                // this image gets its own instance.
                DroneImage.material = new Material(material != null ? material : customSr.sharedMaterial);
                DroneImage.sprite = customSr.sprite;
                // The colour set advances every ten levels and is clamped to the array: level 7
                // uses index 0, and level 25 uses index 2 if at least three colours exist,
                // otherwise the last one.
                int colourLevelIndex = Mathf.Clamp(Mathf.Max(level) / 10, 0, template.colors.Length - 1);
                VehicleSpriteUtil.SetupColours(DroneImage, template.colors[colourLevelIndex]);
            }
        }

        if (this.Name)
        {
            Lang.SetTran(this.Name, template.name);
        }

        if (this.NumStars)
        {
            // The star count is shown with thousands separators.
            this.NumStars.text = StringUtils.AddCommasToNumber(stars);
        }
    }

    public void OnPoolAwake()
    {
    }

    public void OnPoolSleep()
    {
    }

    /// <summary>
    /// Implements the interface member explicitly by returning this component's own GameObject.
    /// </summary>
    GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }


}
