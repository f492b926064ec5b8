/*
 * Shows an opened-chest sprite and plays one reward effect per reward, in order, on its own
 * sequence runner. It then closes itself after a delay if autoClose is set. The resources bar is
 * forced visible while the dialog is open, and its earlier state is restored on Close.
 */
using System.Collections;

using com.torvinex.pangolin.config;

using UnityEngine;
using UnityEngine.UI;

public class CurrencyRewardDialog : BaseDialog, IChestRewardDialog
{
  public Image OpenChest;
  [SerializeField]
  private RewardEffects rewardOverlay;

  [SerializeField]
  private float CloseDelay = 0.45f;

  [SerializeField]
  private bool autoClose = true;


  private bool isResourcesViewActive;

  public readonly SequenceRunner SequenceRunner = new SequenceRunner();

  /// <summary>
  /// Waits for the open transition to finish before counting CloseDelay, so the delay starts after
  /// the dialog is fully shown.
  /// </summary>
  private IEnumerator CloseSequence()
  {
    while(IsTransitionActive())
    {
      yield return null;
    }
    
    yield return new WaitForSeconds(CloseDelay);

    Close();
  }

  public override void Close()
  {
    base.Close();
    App.Instance.ResourcesView.SetActive(isResourcesViewActive);
  }

  public void Show(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
  {
    // Records the bar's visibility before forcing it on, so Close can put back what was there
    // before.
    isResourcesViewActive = App.Instance.ResourcesView.activeSelf;
    App.Instance.ResourcesView.SetActive(true);
    
    ResourceCache.LoadSpriteIntoImage(chest.ChestOpenSprite, OpenChest);

    // Queued first, so reward effects do not start until the open transition has ended. Steps run
    // in the order they are queued.
    SequenceRunner.QueueAppend(WaitForTransitionEnded);

    if (rewardOverlay)
    {
      foreach(Reward r in rewards)
      {
        // With no overlay assigned, no reward steps are queued and the rewards are not shown.
        SequenceRunner.QueueAppend<Reward, int, bool>(rewardOverlay.AddReward, r, playerLevelAtTimeOfReward, useConfirmButton);
      }
    }
    
    if (autoClose)
    {
      SequenceRunner.QueueAppend(CloseSequence);
    }
    
    SequenceRunner.Activate(App.Instance.CoroutineRunner);
  }

  private IEnumerator WaitForTransitionEnded()
  {
    while (IsTransitionActive())
    {
      yield return null;
    }
  }
}
