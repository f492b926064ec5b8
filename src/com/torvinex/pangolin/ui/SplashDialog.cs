using UnityEngine;
using com.torvinex.pangolin;
using com.torvinex.unityui;
using com.torvinex.pangolin.parameters;

public class SplashDialog : BaseDialog {
}
