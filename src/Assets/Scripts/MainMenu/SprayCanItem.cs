/*
 * Draws one skin entry in a pooled list: its translated name, a spray-can sprite chosen by the
 * skin's livery bits, and a per-instance material tinted with the skin's colours. SetState
 * switches which of the selected, available or locked roots is active and whether the "new" marker
 * is on.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using com.torvinex.pangolin.config;
using com.torvinex.utils;

public class SprayCanItem : MonoBehaviour, IPoolableGameObject
{
    public enum State
    {
        Locked,
        Available,
        Selected,
        NewlyAvailable,
        NewAndSelected,
    }

    #region Public Properties
    public SkinConfig Skin { get; private set; }
    public PooledGameObject PooledObject { get; private set; }
    #endregion

    #region Behaviour Callback Hooks

    void Awake()
    {
        this.PooledObject = this.gameObject.AddMissingComponent<PooledGameObject>();

        // A per-item copy of the material, so the colours set in Setup change only this item's
        // image.
        this.sprayCanImage.material = Object.Instantiate(this.sprayCanImage.material);
    }

    public void OnPoolAwake()
    {
    }

    public void OnPoolSleep()
    {
    }

    #endregion

    #region Public Interface

    public void Setup(SkinConfig skin)
    {
        this.Skin = skin;

        // Skipped when no label is assigned or the skin has no name.
        if (this.name && skin.name != null)
        {
            this.name.text = Lang.Tran(skin.name);
        }

        if (this.paintCanSprites != null)
        {
            int skinLiveries = skin.liveries;

            foreach (var paintCanSprite in this.paintCanSprites)
            {
                // liveries is a bit set indexed by slot: slot 2 tests mask 4. The first array
                // entry whose bit is set wins; if none match, the sprite is left as it was.
                if ((skinLiveries & (1 << (int)paintCanSprite.slot)) != 0)
                {
                    this.sprayCanImage.sprite = paintCanSprite.sprite;
                    break;
                }
            }
        }

            // Null when colours is empty; the missing secondary and trim colours then fall back to
            // the primary, so two colours give trim = primary.
            string primaryColour = skin.colours.ElementAtOrDefault(0);

        string secondaryColour = primaryColour;
        string trimColour = primaryColour;

        if (skin.colours.Length >= 2)
        {
            secondaryColour = skin.colours[1];
        }

        if (skin.colours.Length >= 3)
        {
            trimColour = skin.colours[2];
        }

        // Trim is passed before secondary.
        VehicleSpriteUtil.SetupColours(this.sprayCanImage.material, this.mask, this.specular, primaryColour, trimColour, secondaryColour, skin.brightness);
    }

    public void SetState(State state)
    {
        // NewAndSelected shows the selected root with the new marker; NewlyAvailable shows the
        // available root with it.
        this.selectedRoot.SetActiveIfExists(
            state == State.Selected ||
            state == State.NewAndSelected);

        this.availableRoot.SetActiveIfExists(
            state == State.Available ||
            state == State.NewlyAvailable);

        this.lockedRoot.SetActiveIfExists(
            state == State.Locked);

        if (this.isNewRooster)
        {
            this.isNewRooster.Setup(
                state == State.NewlyAvailable ||
                state == State.NewAndSelected, 0);
        }
    }

    #endregion

    #region Properties
    /// <summary>
    /// Explicit interface implementation that hands the pool this component's GameObject.
    /// </summary>
    GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }
    #endregion

    #region Serialized Fields

    [SerializeField]
    private Text name;

    [SerializeField]
    private GameObject selectedRoot;

    [SerializeField]
    private GameObject availableRoot;

    [SerializeField]
    private GameObject lockedRoot;

    public ButtonSymbol Button;

    [SerializeField]
    private Image sprayCanImage;

    [SerializeField]
    private Texture2D specular;

    [SerializeField]
    private Texture2D mask;

    [SerializeField]
    private LiverySprite[] paintCanSprites;

    [System.Serializable]
    internal class LiverySprite
    {
        [SerializeField]
        internal LiverySlot slot;

        [SerializeField]
        internal Sprite sprite;
    }

    [SerializeField]
    private RoosterSymbol isNewRooster;

    #endregion
}
