/*
 * Shows a message dialog with a configurable row of buttons and lets callers wait until it closes.
 * A Parameters value carries the message, the prefab path, an optional spawn callback and the
 * button settings. The AppendSequence overloads queue the Sequence coroutine on the app's sequence
 * runner, while Show starts it at once on a given runner. Sequence loads the prefab, adds it
 * through RootUI, calls Setup and then the spawn callback, and then waits every frame until the
 * dialog reports that it is closed. Setup clones a hidden template button once per setting, and a
 * close-only button also allows closing with the escape key.
 */
using System;
using System.Collections;
using com.torvinex.pangolin;
using com.torvinex.unityui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class BasicDialog : BaseDialog
{
	public const string DEFAULT_RESOURCE = "UIPrefabs/BasicDialog";

	public struct Parameters
	{
		public string Message;
		public bool CloseOnClickBlocker;
		public Action<BasicDialog> OnSpawnDialog;
		public string ResourcePath;
		public Button[] Buttons;

		/// <summary>
		/// Uses DEFAULT_RESOURCE as the prefab path and sets no spawn callback. Passing no buttons
		/// gives an empty array, which Setup turns into a single Continue button.
		/// </summary>
		public Parameters (string message, bool closeOnClickBlocker, params Button[] buttons)
		{
			this.Message = message;
			this.CloseOnClickBlocker = closeOnClickBlocker;
			this.ResourcePath = DEFAULT_RESOURCE;
			this.OnSpawnDialog = null;
			this.Buttons = buttons;
		}

		public Parameters (string message, bool closeOnClickBlocker, string resourcePath, params Button[] buttons)
		{
			this.Message = message;
			this.CloseOnClickBlocker = closeOnClickBlocker;
			this.ResourcePath = resourcePath;
			this.OnSpawnDialog = null;
			this.Buttons = buttons;
		}

		public Parameters (string message, bool closeOnClickBlocker, string resourcePath, Action<BasicDialog> onSpawnDialog, params Button[] buttons)
		{
			this.Message = message;
			this.CloseOnClickBlocker = closeOnClickBlocker;
			this.ResourcePath = resourcePath;
			this.OnSpawnDialog = onSpawnDialog;
			this.Buttons = buttons;
		}
	}

	/// <summary>
	/// One button: its label, an optional click action, and whether a click also closes the dialog.
	/// </summary>
	public struct Button
	{
		public string Text;
		public UnityAction Action;
		public bool IsClose;
	}

	[SerializeField]
	private Text title;

	[SerializeField]
	private RectTransform buttonContainer;

	[SerializeField]
	private ButtonSymbol button;

	[SerializeField]
	private Image character;

	/// <summary>
	/// Copied from Parameters in Setup and checked by OnClickBlocker.
	/// </summary>
	private bool CloseOnClickBlocker;
	/// <summary>
	/// Set once an added button closes the dialog without an action of its own. CanCloseFromEscKey
	/// returns it, so escape closes only dialogs that offer a plain dismiss.
	/// </summary>
	private bool hasPureCloseButton;

	protected override bool CanCloseFromEscKey { get { return hasPureCloseButton; } }

	protected override void Awake ()
	{
		base.Awake ();

		// The serialized button is a template. It is detached from the layout, moved far off
		// screen and deactivated, so only its clones appear in buttonContainer. AddButton
		// activates each clone explicitly because the template stays inactive.
		if (button) {
			button.transform.parent = null;
			button.transform.position = new Vector3 (-10000, -10000, 0);
			button.gameObject.SetActive (false);
		}
	}

	public void Setup (Parameters data)
	{
		if (title) {
			title.text = data.Message;
		}

		CloseOnClickBlocker = data.CloseOnClickBlocker;

		// Without both a container and a template, no buttons are built. A null or empty button
		// list falls back to one closing Continue button, which also sets hasPureCloseButton.
		if (buttonContainer && button) {
			if (data.Buttons != null && data.Buttons.Length > 0) {
				foreach (var buttonConfig in data.Buttons) {
					AddButton (buttonConfig);
				}
			} else {
				AddButton (new Button {
					Text = Lang.Tran("button-continue", "Continue"), 
					IsClose = true 
				});
			}
		}
	}

	private void AddButton (Button buttonConfig) {
		// The clone is parented under the container with worldPositionStays false, so it takes the
		// container's local layout. Its scale is then reset to one.
		var newButton = ((GameObject)Instantiate (button.gameObject, buttonContainer.transform, false)).GetComponent<ButtonSymbol> ();
		newButton.transform.localScale = Vector3.one;
		var ts = newButton.GetComponent<UITextSymbol> ();
		if (ts) {
			ts.Text = buttonConfig.Text;
		}

		newButton.gameObject.SetActive (true);

		// SetOnClick is applied before the Close listener is added, so Close is attached after
		// whatever SetOnClick sets up.
		if (buttonConfig.Action != null) {
			newButton.SetOnClick (buttonConfig.Action);
		}

		if (buttonConfig.IsClose) {
			newButton.OnClick.AddListener (Close);

			// A close button with no action counts as a plain dismiss. For example, {Text="OK",
			// IsClose=true} sets the flag, but {Text="Buy", Action=..., IsClose=true} does not.
			if (buttonConfig.Action == null) {
				hasPureCloseButton = true;
			}
		}
	}

	/// <summary>
	/// Adds Sequence for these parameters to App.Instance.SequenceRunner's queue instead of
	/// starting it here.
	/// </summary>
	public static void AppendSequence(string message, bool closeOnClick, params Button[] buttons)
	{
		App.Instance.SequenceRunner.QueueAppend (Sequence, new Parameters (message, closeOnClick, buttons));
	}

	public static void AppendSequence(string message, bool closeOnClick, string resourcePath, Action<BasicDialog> onSpawnDialog, params Button[] buttons)
	{
		App.Instance.SequenceRunner.QueueAppend (Sequence, new Parameters (message, closeOnClick, resourcePath, onSpawnDialog, buttons));
	}

	public static void AppendSequence(Parameters data)
	{
		App.Instance.SequenceRunner.QueueAppend (Sequence, data);
	}

    /// <summary>
    /// Starts Sequence immediately on the given runner. A caller can yield on the returned
    /// Coroutine to wait until the dialog closes.
    /// </summary>
    public static Coroutine Show(IPangolinCoroutineRunner runner, string message, bool closeOnClick, string resourcePath, params Button[] buttons)
    {
		return runner.StartProfiledCoroutine ("ShowBasicDialog", Sequence (new Parameters (message, closeOnClick, resourcePath, buttons)));
    }

    public static Coroutine Show(IPangolinCoroutineRunner runner, String message, bool closeOnClick, params Button[] buttons)
    {
		return runner.StartProfiledCoroutine ("ShowBasicDialog", Sequence (new Parameters (message, closeOnClick, buttons)));
    }

    private static IEnumerator Sequence (Parameters data)
    {
		// The profiler sample covers only the load and setup. It ends before the first yield,
		// which keeps the Begin/End pair inside one frame. OnSpawnDialog runs after Setup, so it
		// sees the title and buttons already built.
		Profiler.BeginSample ("BasicDialog.Sequence");
		BasicDialog dialogPrefab = Resources.Load<BasicDialog> (data.ResourcePath);

		var dialog = App.Instance.RootUI.AddDialogPrefab (dialogPrefab);
        dialog.Setup (data);

        if (data.OnSpawnDialog != null)
        {
            data.OnSpawnDialog (dialog);
        }

		Profiler.EndSample ();
		// Polls IsClosed once per frame, so anything waiting on this coroutine resumes only after
		// the dialog has closed.
		while (!dialog.IsClosed) {
			yield return null;
		}
    }

	/// <summary>
	/// Closes only if the parameters enabled closing on a blocker click; otherwise the click is
	/// ignored.
	/// </summary>
	public void OnClickBlocker()
	{
		if (CloseOnClickBlocker) {
			Close ();
		}
	}
}
