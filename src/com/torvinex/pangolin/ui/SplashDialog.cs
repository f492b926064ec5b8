/*
 * A dialog type that adds nothing to BaseDialog.
 */
using UnityEngine;
using com.torvinex.pangolin;
using com.torvinex.unityui;

public class SplashDialog : BaseDialog {
}
