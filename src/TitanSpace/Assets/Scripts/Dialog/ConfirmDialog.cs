/*
 * Shows a modal confirmation dialog from a prefab path, with either a resource-cost button or a
 * plain text button, plus a background that cancels. AppendSequence and InsertSequence hand the
 * Sequence coroutine to the app's sequence runner. Sequence loads the prefab, adds it to the root
 * UI and calls Setup, then yields until the dialog closes, so later queued steps wait for it.
 * DoConfirm builds shop purchase prompts from these pieces.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using com.torvinex.pangolin.config;


using UnityEngine;
using UnityEngine.UI;


[SuppressMessage("ReSharper", "InconsistentNaming")]
public class ConfirmDialog : BaseDialog
{
  /// <summary>
  /// Exactly one of Resource and Button is set by each constructor, and this decides which of the
  /// two confirm buttons is shown.
  /// </summary>
  public struct Parameters
  {
    public string Message;
    public string ResourcePath;
    public Resource Resource;
    public string Button;
    public Action ConfirmAction;
    public Action CancelAction;
    public string DebugName;


    /// <summary>
    /// Leaves Button null, so only the resource-cost button appears.
    /// </summary>
    public Parameters(string message, Resource resource, Action confirmAction, Action cancelAction, string resourcePath = "UIPrefabs/ConfirmDialog", string debugName = "")
    {
      Message = message;
      ResourcePath = resourcePath;
      Resource = resource;
      Button = null;
      ConfirmAction = confirmAction;
      CancelAction = cancelAction;
      DebugName = debugName;
    }

    /// <summary>
    /// Leaves Resource null, so only the text button appears, labelled with button.
    /// </summary>
    public Parameters(string message = null, string button = null, Action confirmAction = null, Action cancelAction = null, string prefabPath = "UIPrefabs/ConfirmDialog", string debugName = "")
    {
      Message = message;
      ResourcePath = prefabPath;
      Resource = null;
      Button = button;
      ConfirmAction = confirmAction;
      CancelAction = cancelAction;
      DebugName = debugName;
    }
  }

  [SerializeField]
  private Text content;

  [SerializeField]
  private ButtonSymbol resourceButton;

  [SerializeField]
  private ResourceSymbol resourceSymbol;

  [SerializeField]
  private ButtonSymbol textButton;

  [SerializeField]
  private com.torvinex.unityui.UITextSymbol textSymbol;

  [SerializeField]
  private Button bg;

  public string DebugName;

  private bool canCloseFromEscKey;


  protected override bool CanCloseFromEscKey
  {
    get
    {
      return canCloseFromEscKey;
    }
  }


  /// <summary>
  /// Each click handler closes the dialog first and then runs its callback. A callback that opens
  /// another dialog therefore runs after this one is closed.
  /// </summary>
  private void Setup(Parameters data)
  {
    if (content != null)
    {
      content.text = data.Message;
    }

    if (data.Resource != null)
    {
      resourceButton.SetOnClick(
        () =>
      {
        Close();
        if (data.ConfirmAction != null)
        {
          data.ConfirmAction();
        }
      });
      resourceSymbol.Set(data.Resource.type, data.Resource.amount);
    }

    // Hidden when there is no resource, so a reused prefab never shows a stale cost button.
    if (resourceButton != null)
    {
      resourceButton.gameObject.SetActive(data.Resource != null);
    }

    if (data.Button != null && textButton != null)
    {
      textButton.SetOnClick(
        () =>
      {
        Close();
        if (data.ConfirmAction != null)
        {
          data.ConfirmAction();
        }
      });
      textSymbol.Text = data.Button;
    }
 
    if (textButton != null)
    {
      textButton.gameObject.SetActive(data.Button != null);
    }
 
    // Clicking the background always cancels, calling CancelAction if there is one.
    bg.onClick.AddListener(
      () =>
      {
        Close();
        if (data.CancelAction != null)
        {
          data.CancelAction();
        }
      });

    // Escape may close the dialog only when no cancel callback was given.
    canCloseFromEscKey = data.CancelAction == null;

    DebugName = data.DebugName;
  }

  private static IEnumerator Sequence(Parameters data)
  {
    ConfirmDialog dialogPrefab = Resources.Load<ConfirmDialog>(data.ResourcePath);
    ConfirmDialog dialog = App.Instance.RootUI.AddDialogPrefab(dialogPrefab);
    dialog.Setup(data);

    // Polls once per frame. The coroutine ends only when a button or the background closes the
    // dialog.
    while (!dialog.IsClosed)
    {
      yield return null;
    }
  }

  public static void AppendSequence(Parameters parameters)
  {
    App.Instance.SequenceRunner.QueueAppend<Parameters>(Sequence, parameters);
  }

  public static void InsertSequence(Parameters parameters)
  {
    // Uses the runner's InsertAppend rather than QueueAppend.
    App.Instance.SequenceRunner.InsertAppend<Parameters>(Sequence, parameters);
  }

  /// <summary>
  /// If the player can afford the cost, the prompt reads "Buy {0}?" with the item name in an orange
  /// colour tag, and the cost button runs action. Otherwise an "Ok" text button runs
  /// cantAffordAction. Neither case sets a cancel callback, so Escape can close it.
  /// </summary>
  public static void DoConfirm(Resource cost, Action action, Action cantAffordAction = null, string itemName = "")
  {
    if (App.Instance.Profile.Resources.CanAfford(cost))
    {
      AppendSequence(new Parameters(
          string.Format(Lang.Tran("shop-confirm-message", "Buy {0}?"), string.Format("<color=#fa9c00>{0}</color>",itemName)),
          cost,
          action,
          null));
    }
    else
    {
      AppendSequence(new Parameters(
          Lang.Tran("shop-cantafford-message", "You can't afford this item!"),
          Lang.Tran("shop-cantafford-button", "Ok"),
          cantAffordAction,
          null));
    }
  }

  //Uses the first param instead of resource as we want to override the format for this special message
  public static void DoConfirm(string cost, Action action, Action cantAffordAction = null, string itemName = "")
  {
    // The cost string matches the text-button constructor, so it becomes the button label and the
    // affordability check is skipped.
    AppendSequence(new Parameters(
        string.Format(Lang.Tran("shop-confirm-message", "Buy {0}?"), string.Format("<color=#fa9c00>{0}</color>",itemName)),
        cost,
        action,
        null));
  }
}
