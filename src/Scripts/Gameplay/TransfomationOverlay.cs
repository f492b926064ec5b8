/*
 * Announces a vehicle transformation. The handler stores the spawned model, sets its localized
 * name and an image loaded from "Transformations/" plus the template id, fires the session's
 * screen flash, then shows this overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransformationOverlay : OverlayWidget
{
    public Text TransformationName;
    public Image TransformationImage;
    public VehicleModel TransformationModel { get; private set; }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);
        GameSession.OnTransformationSpawned.AddListener(OnTransformationSpawned);
    }

    protected void OnDestroy()
    {
        GameSession.OnTransformationSpawned.RemoveListener(OnTransformationSpawned);
    }

    private void OnTransformationSpawned(VehicleModel transformationModel)
    {
        this.TransformationModel = transformationModel;

        // Set the name
        this.TransformationName.text = Lang.Tran(this.TransformationModel.Template.name, null);

        // Set transformation image
        ResourceCache.LoadSpriteIntoImage("Transformations/" + this.TransformationModel.Template.id, this.TransformationImage);

        // Fired before this overlay activates, so the flash listeners run first.
        this.GameSession.OnScreenFlash.Fire();

        ShowOverlay();
    }

    public override void ShowOverlay()
    {
        base.ShowOverlay();
    }
}
