/*
 * A garage dialog whose only change is letting the Escape key close it.
 */
using UnityEngine;

public class GarageMenu : BaseDialog {

    protected override bool CanCloseFromEscKey {
        get {
            return true;
        }
    }
}
