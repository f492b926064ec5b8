/*
 * Builds the vehicle picker: it copies the vehicle database from config, sorts it by level,
 * creates one item per vehicle under Content and initially focuses the garage's current vehicle.
 * FocusedVehicleIdx follows ScrollRectSnap's page changes, and each real change fires
 * OnVehicleFocused, whose listener here sets the name label. Start also stretches the background's
 * UV rect to the rect's width. Start has to run before FocusedVehicle is read, since it fills the
 * vehicle list.
 */
using com.torvinex.pangolin.config;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VehicleSelector : IMonoBehaviour {

    public GameObject Content;

    public VehicleItem VehicleItemPrefab;

    public ScrollRectSnap ScrollRectSnap;

    public Text VehicleName;

    public RawImage Background;
    /// <summary>
    /// Width-to-height ratio of the background image, used to work out how wide the image is when
    /// drawn at the rect's height.
    /// </summary>
    public float BackgroundAspect = ((float)1024) / 632;

    private List<VehicleTemplate> Vehicles;
    private List<VehicleItem> vehicleItems = new List<VehicleItem>();

    public readonly Command<VehicleTemplate> OnVehicleFocused = new Command<VehicleTemplate>();

	public VehicleSelector() {
	}

    public int FocusedVehicleIdx { get; private set; }

    /// <summary>
    /// Indexes the level-sorted list, so it depends on Start having filled it with at least one
    /// vehicle.
    /// </summary>
    public VehicleTemplate FocusedVehicle {
        get {
            return Vehicles[FocusedVehicleIdx];
        }
    }

    protected override void Start() {
        // The list is copied, so sorting it by level leaves the config's own list in its original
        // order.
        Vehicles = new List<VehicleTemplate>(GameConfigHandler.Instance.Data.PlayerVehicleDatabase);
        Vehicles.Sort((v1, v2) => v1.level.CompareTo(v2.level));

        for (int i = 0; i < Vehicles.Count; ++i) {
            VehicleTemplate vt = Vehicles[i];

            if (App.Instance.Profile.Garage.CurrentVehicle != null && vt.id == App.Instance.Profile.Garage.CurrentVehicle.Template) {
                // If there is no current vehicle, or none matches, the index stays 0.
                FocusedVehicleIdx = i;
            }

            VehicleItem item = GameObject.Instantiate(this.VehicleItemPrefab);
            item.transform.SetParent(Content.transform, false);

            // Owned vehicles are set up from the garage's copy and all other vehicles from the
            // bare template.
            var serverProfileVehicle = GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, vt);
            if (serverProfileVehicle == null) {
                item.Init(vt);
            } else {
                item.Init(serverProfileVehicle);
            }

            vehicleItems.Add(item);
        }

        // Listeners are added before the snap, so a page change caused by that snap still updates
        // the index.
        OnVehicleFocused.AddListener(this.VehicleFocused);
        ScrollRectSnap.OnPageChanged.AddListener(this.OnPageChanged);
        ScrollRectSnap.Refresh(Vehicles.Count);
        ScrollRectSnap.SnapTo(this.FocusedVehicleIdx, true);

        // resize the background aspect
        float height = this.Background.rectTransform.rect.height;
        float width = this.Background.rectTransform.rect.width;
        float imageWidth = this.BackgroundAspect * height;
        float x = -0.13f;   // this represents the magic number found when the img was first created that made it in-line with the original design
        // Extra width as a fraction of the image width. With height 632, imageWidth is 1024, and a
        // rect 1280 wide gives y 0.25 and a uvRect of (-0.13, 0, 1.12, 1).
        float y = width / imageWidth - 1;
        this.Background.uvRect = new Rect(x, 0, 1 + x + y, 1);

        // This fire is explicit because OnPageChanged ignores a page equal to the current index,
        // so otherwise the first vehicle's name might never be shown.
        OnVehicleFocused.Fire(this.FocusedVehicle);
    }

    private void RefreshSkins() {
        for (int i = 0; i < Vehicles.Count; ++i) {
            VehicleTemplate vt = Vehicles[i];
            VehicleItem vi = vehicleItems[i];

            var serverProfileVehicle = GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, vt);
            if (serverProfileVehicle == null) {
                vi.Init(vt);
            } else {
                vi.Init(serverProfileVehicle);
            }
        }
    }

    protected override void OnDestroy() {

        OnVehicleFocused.RemoveListener(this.VehicleFocused);
        ScrollRectSnap.OnPageChanged.RemoveListener(this.OnPageChanged);
    }

    private void VehicleFocused(VehicleTemplate vehicle) {
        VehicleName.text = Lang.Tran(this.FocusedVehicle.name);
    }

    private void OnPageChanged(int page) {
        // Out-of-range and repeated pages are ignored, so listeners fire only when the focus
        // really changes.
        if (page < 0 || page >= this.Vehicles.Count) {
            return;
        }

        if (FocusedVehicleIdx == page) {
            return;
        }

        FocusedVehicleIdx = page;
        OnVehicleFocused.Fire(this.FocusedVehicle);
    }

    public void NextVehicle() {
        ScrollRectSnap.SnapToNext();
    }

    public void PrevVehicle() {
        ScrollRectSnap.SnapToPrevious();
    }
}
