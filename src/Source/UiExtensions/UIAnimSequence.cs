/*
 * Builds a DOTween sequence from a list of animation steps and timed audio cues, then plays it on
 * start, on enable, on click or when triggered by tag. The sequence is built on its first start
 * and kept alive, so later starts restart it instead of rebuilding. Cache runs before each start,
 * so every step's CacheStart is called once before the first build. Reset discards the sequence,
 * the shared prepared map and the cache flag, so the next start rebuilds from the current
 * settings.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIAnimSequence : MonoBehaviour, IPointerClickHandler
{
	public enum ActivationStyles
	{
		OnStart,
		OnEnable,
		OnClick,
		None,
	}

	[Flags]
	public enum PreparedFlags
	{
		None = 0x0,
		Position = 0x1,
		Rotation = 0x2,
		Scale = 0x4,
		Active = 0x8,
		Alpha = 0x10,
	}

	[Serializable]
	public class SequenceEvents
	{
		public UnityEvent OnSequenceStart;

		public UnityEvent OnSequenceComplete;
	}

	[Serializable]
	public class AudioEvent
	{
		public float Delay;

		public string Event;
	}

	public Sequence Sequence { get; private set; }

	public ActivationStyles ActivationStyle = ActivationStyles.OnEnable;

	public string SequenceTag = string.Empty;

	public bool ActivateOnBegin = true;

	public bool DisableOnComplete;

	public bool AllowPlaybackRetrigger = true;

	public int Loops = 1;

	public LoopType LoopType;

	public float Delay;

	public UpdateType UpdateType;

	public bool IsIndependentUpdate;

	public SequenceEvents Events = new SequenceEvents();

	public List<UIAnimSequenceStep> Steps = new List<UIAnimSequenceStep>();

	public List<AudioEvent> AudioSteps = new List<AudioEvent>();

	private bool IsCached;

	/// <summary>
	/// Passed to every step's PrepSequence during a build, so all steps share one record of flags
	/// per object; Reset replaces it.
	/// </summary>
	private Dictionary<object, PreparedFlags> PreparedMap = new Dictionary<object, PreparedFlags>();

	public static void OnTriggerSequence(GameObject obj, string tag)
	{
		UIAnimSequence[] components = obj.GetComponents<UIAnimSequence>();
		foreach (UIAnimSequence sequence in components)
		{
			sequence.OnTriggerSequence(tag);
		}
	}

	public void Cache()
	{
		if (IsCached)
		{
			return;
		}
		Steps.ForEach(delegate(UIAnimSequenceStep step)
		{
			step.CacheStart();
		});
		IsCached = true;
	}

	protected void Start()
	{
		Cache();
		if (ActivationStyle == ActivationStyles.OnStart)
		{
			StartSequence();
		}
	}

	/// <summary>
	/// Returns only the components whose SequenceTag matched and whose start returned a sequence;
	/// the default empty tag matches components whose SequenceTag is empty.
	/// </summary>
	public static List<UIAnimSequence> PlaySequence(GameObject gameObject, string sequenceTag = "")
	{
		UIAnimSequence[] sequences = gameObject.GetComponents<UIAnimSequence>();
		List<UIAnimSequence> list = new List<UIAnimSequence>();
		foreach (UIAnimSequence sequence in sequences)
		{
			if (sequence.OnTriggerSequence(sequenceTag) != null)
			{
				list.Add(sequence);
			}
		}
		return list;
	}

	protected void OnEnable()
	{
		Cache();
		if (ActivationStyle == ActivationStyles.OnEnable)
		{
			StartSequence();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (ActivationStyle == ActivationStyles.OnClick)
		{
			StartSequence();
		}
	}

	public void PreloadSequence(bool deactivateAfter = true)
	{
		StartSequence();
		// Jumps straight to the end without firing callbacks.
		Sequence.Complete(false);
		base.gameObject.SetActive(!deactivateAfter);
	}

	public Sequence OnTriggerSequence(string tag)
	{
		if (SequenceTag == tag)
		{
			return StartSequence();
		}
		return null;
	}

	public Sequence OnTriggerSequence()
	{
		return StartSequence();
	}

	private Sequence StartSequence()
	{
		Cache();
		// Unity's overloaded check, which is true once the component has been destroyed.
		if (this == null)
		{
			return null;
		}
		// With retrigger disallowed, a running sequence is left alone and null is returned.
		if (!AllowPlaybackRetrigger && Sequence != null && Sequence.IsPlaying())
		{
			return null;
		}
		if (ActivateOnBegin && !base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		if (Sequence != null)
		{
			if (Sequence.IsPlaying())
			{
				// Finishes the current run with callbacks first, so the complete event still fires
				// before the replay.
				Sequence.Complete(true);
			}
			Sequence.Restart();
		}
		else
		{
			// Auto-kill is off so the finished tween survives and Restart can replay it.
			Sequence = DOTween.Sequence().SetAutoKill(false);
			if (DisableOnComplete)
			{
				Events.OnSequenceComplete.AddListener(delegate
				{
					base.gameObject.SetActive(false);
				});
			}
			for (int i = 0; i < Steps.Count; i++)
			{
				UIAnimSequenceStep step = Steps[i];
				step.PrepSequence(Sequence, PreparedMap);
				step.DoSequence(Sequence);
			}
			// A step that starts with the previous one closes the group before it, and
			// callbackTime grows by that group's largest Delay plus its largest Delay times loop
			// count. For example, delays 0.2 and 0.5 with loop counts 1 and 3 give 0.5 + max(0.2,
			// 1.5) = 2.0.
			float callbackTime = 0f;
			int groupStart = 0;
			for (int j = 0; j < Steps.Count; j++)
			{
				UIAnimSequenceStep step = Steps[j];
				if (j > 0 && step.ContinueType == UIAnimSequenceStep.FlowTypes.StartWithPrevious)
				{
					float maxDelay = 0f;
					float maxLoopedDelay = 0f;
					for (int k = groupStart; k < j; k++)
					{
						UIAnimSequenceStep groupStep = Steps[k];
						// Counts as 1 unless Loop is set and settings exist; a LoopCount below 1
						// is raised to 1.
						int loopCount = (!groupStep.Loop || groupStep.LoopSettings == null) ? 1 : Mathf.Max(1, groupStep.LoopSettings.LoopCount);
						maxDelay = Mathf.Max(maxDelay, groupStep.Delay);
						maxLoopedDelay = Mathf.Max(maxLoopedDelay, groupStep.Delay * loopCount);
					}
					callbackTime += maxDelay + maxLoopedDelay;
					groupStart = j;
				}
				step.DoCallbacks(Sequence, callbackTime);
			}
			if (AudioSteps.Count > 0)
			{
				// Delays add up, so delays 0.5 and 0.3 fire their sounds at 0.5 and 0.8.
				float time = 0f;
				foreach (AudioEvent audioEvent in AudioSteps)
				{
					AudioEvent audioStep = audioEvent;
					time += audioStep.Delay;
					Sequence.InsertCallback(time, delegate
					{
						// Plays the sound only when the app and its sound service exist.
						if (App.Instance != null && App.Instance.Sound != null)
						{
							App.Instance.Sound.Play(audioStep.Event);
						}
						if (Application.isEditor)
						{
							Debug.LogFormat("{0}:{1}", time, audioStep.Event);
						}
					});
				}
			}
			Sequence.SetLoops(Loops, LoopType);
			Sequence.SetDelay(Delay);
			Sequence.SetUpdate(UpdateType, IsIndependentUpdate);
			Sequence.OnStart(delegate
			{
				Events.OnSequenceStart.Invoke();
			});
			Sequence.OnComplete(delegate
			{
				Events.OnSequenceComplete.Invoke();
			});
			// Outside play mode the sequence is only set to its start rather than played.
			if (Application.isPlaying)
			{
				Sequence.Play();
			}
			else
			{
				Sequence.fullPosition = 0f;
			}
		}
		return Sequence;
	}

	/// <summary>
	/// Position is the full time including loops; nothing happens before the first start.
	/// </summary>
	public void SetPosition(float position)
	{
		if (Sequence != null)
		{
			Sequence.fullPosition = position;
		}
	}

	public bool IsPlaying()
	{
		return Sequence != null && Sequence.IsPlaying();
	}

	public void Skip(bool withCallbacks = true)
	{
		if (Sequence != null)
		{
			Sequence.Complete(withCallbacks);
		}
	}

	/// <summary>
	/// Does nothing until a sequence has been built.
	/// </summary>
	public void Reset()
	{
		if (Sequence != null)
		{
			Sequence = null;
			PreparedMap = new Dictionary<object, PreparedFlags>();
			Steps.ForEach(delegate(UIAnimSequenceStep s)
			{
				s.Reset();
			});
			IsCached = false;
		}
	}
}
