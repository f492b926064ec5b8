/*
 * Plays queued level-ups. Callers fill the static LevelEventQueue before the dialog starts, and
 * Start runs Play, which dequeues and animates each event. Each event shows a strip of eleven
 * LevelUpReward elements from a multiple of ten upward, fills a bar from FromLevel to ToLevel,
 * then runs the target level's reward. The first Continue call switches to skip mode, which cuts
 * waits and finishes tweens early. A call made once the queue is drained closes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Logger = TorviNex.Logger.Logger;
using com.torvinex.pangolin.config;
using Object = UnityEngine.Object;

public class LevelUpDialog : BaseDialog
{
	public Image LevelUpFiller;

	public Text LevelUpText;

	public ParticleSystem LevelUpVFX;

	public RectTransform RewardContent;

	public RectTransform NumberContent;

	public RewardEffects RewardEffects;

	public ButtonSymbol AcceptButton;

	public UIAnimSequence LevelFlipAnim;

	private readonly List<LevelUpReward> Elements = new List<LevelUpReward>();

	/// <summary>
	/// Static, so it is shared by every instance. Events left in it stay for the next dialog.
	/// </summary>
	public static readonly Queue<LevelEvent> LevelEventQueue = new Queue<LevelEvent>();

	/// <summary>
	/// Set only by Continue and never cleared for the life of the dialog.
	/// </summary>
	public bool Skip { get; private set; }

	public bool CanClose { get; private set; }

	protected override void Start()
	{
		base.Start();
		StartCoroutine(Play());
	}

	private IEnumerator Play()
	{
		bool firstEvent = true;
		// Null events are dropped without clearing firstEvent. CanClose becomes true only after
		// every queued event has played.
		while (LevelEventQueue.Count > 0)
		{
			LevelEvent levelEvent = LevelEventQueue.Dequeue();
			if (levelEvent != null)
			{
				yield return StartCoroutine(Play(levelEvent, firstEvent));
				firstEvent = false;
			}
		}
		CanClose = true;
	}

	private IEnumerator Play(LevelEvent levelEvent, bool firstEvent)
	{
		// Integer division rounds down to the ten: FromLevel 27 gives a 20..30 strip.
		int minLevel = levelEvent.FromLevel / 10 * 10;
		int maxLevel = minLevel + 10;
		LevelUpText.text = levelEvent.FromLevel.ToString();
		float levelWidth = (float)(levelEvent.FromLevel - minLevel) / 10f;
		// Maps progress within the strip linearly onto the bar. For example, level 27 gives a
		// width of 0.7 and a fill of about 0.682.
		LevelUpFiller.fillAmount = 0.045416668f + 0.9091667f * levelWidth;
		// At a multiple of ten, the flip animation plays unless skipping. If skip arrives during
		// the 0.65 s wait, it is finished at once.
		if (levelEvent.FromLevel % 10 == 0 && !Skip)
		{
			LevelFlipAnim.OnTriggerSequence();
			yield return StartCoroutine(WaitNotSkipped(0.65f));
			if (Skip && LevelFlipAnim.IsPlaying())
			{
				LevelFlipAnim.Skip(true);
			}
		}
		// The strip is rebuilt for the first event or on entering a new ten. firstEvent then also
		// means "rebuilt", which adds the extra 0.65 s wait below.
		if (firstEvent || levelEvent.FromLevel % 10 == 0)
		{
			RewardContent.gameObject.DestroyChildren();
			NumberContent.gameObject.DestroyChildren();
			Elements.Clear();
			firstEvent = true;
		}
		if (firstEvent)
		{
			// Both ends are inclusive, so eleven elements are built, and an element's index is
			// level minus minLevel.
			for (int level = minLevel; level <= maxLevel; level++)
			{
				PlayerLevelTemplate levelTemplate = GameConfigHandler.Instance.GetPlayerLevel(level);
				LevelUpReward instance = LevelUpReward.Create(this, levelTemplate, RewardContent, false);
				Text number = Object.Instantiate(ResourceCache.Load<Text>("UIPrefabs/LevelUp/Number"), NumberContent, false) as Text;
				if (number != null)
				{
					number.text = $"{level:00}";
				}
				// Levels up to FromLevel are complete, ToLevel is ready, and the rest are locked.
				instance.SetState((level <= levelEvent.FromLevel) ? LevelUpReward.RewardStates.Complete : ((level != levelEvent.ToLevel) ? LevelUpReward.RewardStates.Locked : LevelUpReward.RewardStates.Ready));
				instance.Init(this);
				Elements.Add(instance);
			}
		}
		// For example, 27→28 uses index 8. ToLevel must lie within minLevel..maxLevel, or the
		// index is out of range.
		LevelUpReward levelInstance = Elements[levelEvent.ToLevel - minLevel];
		levelInstance.SetState(LevelUpReward.RewardStates.Ready);
		if (firstEvent)
		{
			yield return StartCoroutine(WaitNotSkipped(0.65f));
		}
		yield return StartCoroutine(WaitNotSkipped(0.7f));
		levelWidth = (float)(levelEvent.ToLevel - minLevel) / 10f;
		App.Instance.Sound.Play("tally");
		if (!Skip)
		{
			Tweener tween = LevelUpFiller.DOFillAmount(0.045416668f + 0.9091667f * levelWidth, 0.8f).OnComplete(delegate
			{
				App.Instance.Sound.Play("boost_xp");
				LevelUpVFX.Play();
				LevelUpText.text = levelEvent.ToLevel.ToString();
				LevelUpText.transform.DOPunchScale(Vector3.one * 0.35f, 0.55f, 5, 1f);
			});
			if (!Skip)
			{
				yield return StartCoroutine(WaitNotSkipped(0.8f));
			}
			if (Skip && tween.IsPlaying())
			{
				tween.Complete(false);
			}
		}
		else
		{
			// The skip path jumps straight to the final fill and text. It skips the completion
			// sound, VFX and punch, though the tally sound has already played.
			LevelUpFiller.fillAmount = 0.045416668f + 0.9091667f * levelWidth;
			LevelUpText.text = levelEvent.ToLevel.ToString();
		}
		if (levelInstance != null)
		{
			if (!Skip)
			{
				yield return StartCoroutine(levelInstance.Reward(Skip));
			}
			else
			{
				// When skipping, the reward coroutine is started but not awaited, so the next
				// event begins immediately.
				StartCoroutine(levelInstance.Reward(Skip));
			}
		}
	}

	/// <summary>
	/// Returns at once when skipping. Otherwise it adds each frame's deltaTime and also stops early
	/// once Skip turns true.
	/// </summary>
	public IEnumerator WaitNotSkipped(float duration)
	{
		if (Skip)
		{
			yield break;
		}
		float time = 0f;
		while (time < duration && !Skip)
		{
			yield return null;
			time += Time.deltaTime;
		}
	}

	/// <summary>
	/// If the queue is already drained, the same call that sets Skip also closes the dialog.
	/// </summary>
	public void Continue()
	{
		if (!Skip)
		{
			Skip = true;
		}
		if (CanClose)
		{
			Close();
		}
	}

	public class LevelEvent
	{
		public int FromLevel;

		public int ToLevel;
	}
}
