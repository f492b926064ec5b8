/*
 * Builds a row of drone cards from the configured drone database and tracks which card the
 * snapping scroll view is centred on. It reports the focused drone, with the current Slot, through
 * OnDroneFocused. Refresh fills Content with one card per entry, using a placeholder for null
 * entries, then subscribes to focus and page events, snaps to the last entry and fires an initial
 * focus event. CleanUp undoes those subscriptions and destroys the cards. Setting Slot fires
 * OnSlotChanged, which runs CleanUp and then Refresh again, so every slot assignment rebuilds the
 * row.
 */
#pragma warning disable 649

using System.Collections.Generic;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

#pragma warning restore 649

public class DroneSelector : MonoBehaviour
{
	public GameObject Content;
	public int FocusedDroneIdx { get; private set; }
	/// <summary>
	/// Null when the focused entry is an empty slot. Indexing an empty Drones list throws, so this
	/// needs at least one database entry.
	/// </summary>
	public DroneTemplate FocusedDrone { get { return Drones[FocusedDroneIdx]; } }

	public DroneItem DroneItemPrefab;
	public DroneItem NopeItemPrefab;
	public ScrollRectSnap ScrollRectSnap;
	public Text DroneName;
	public GameObject DroneStarRoot;
	public Text DroneStarCount;

	public RawImage Background;
	/// <summary>
	/// Width-to-height ratio of the background texture. Refresh uses it to widen the uvRect when
	/// the rect is wider than this ratio.
	/// </summary>
	public float BackgroundAspect = 1.6202531f;

	/// <summary>
	/// Filled once in Awake from the database. Null entries stand for empty slots and get the
	/// placeholder card.
	/// </summary>
	private readonly List<DroneTemplate> Drones = new List<DroneTemplate>();

	public readonly Command<int> OnSlotChanged = new Command<int>();
	public readonly Command<int, DroneTemplate> OnDroneFocused = new Command<int, DroneTemplate>();

	private int _Slot;
	public int Slot {
		get {
			return _Slot;
		}
		set {
			// OnSlotChanged fires even when the value is unchanged, so assigning the same slot
			// still rebuilds the list.
			_Slot = value;

			OnSlotChanged.Fire(value);
		}
	}

	/// <summary>
	/// Counts Refresh calls so that only the first SnapTo call passes false as its second argument.
	/// </summary>
	private int SnapCount;

	protected void Awake()
	{
		Drones.AddRange(GameConfigHandler.Instance.Data.DroneDatabase);
		// CleanUp runs first, so Refresh starts from an empty Content and no existing
		// subscriptions.
		CleanUp();
		Refresh();
		// Subscribed after the first Refresh, so the initial build is not repeated through this
		// handler.
		OnSlotChanged.AddListener(onSlotChanged);
	}

	private void onSlotChanged(int slot)
	{
		CleanUp();
		Refresh();
	}

	private void CleanUp()
	{
		// Pairs with the AddListener calls at the end of Refresh, so repeated rebuilds don't stack
		// handlers.
		OnDroneFocused.RemoveListener(DroneFocused);
		ScrollRectSnap.OnPageChanged.RemoveListener(OnPageChanged);
		Content.DestroyChildren();
	}

	public void Refresh()
	{
		for (var i = 0; i < Drones.Count; ++i)
		{
			var dt = Drones[i];

			if (dt == null)
			{
				var di = Instantiate(NopeItemPrefab);
				di.transform.SetParent(Content.transform, false);
				continue;
			}

			var ui = Instantiate(DroneItemPrefab);
			ui.transform.SetParent(Content.transform, false);

			// An owned drone gets the player's instance; otherwise the card is initialised from
			// the bare template.
			var dpt = GameConfigHandler.Instance.GetDroneIfOwned(App.Instance.Profile.Garage, dt);
			if (dpt == null)
			{
				ui.Init(dt);
			}
			else
			{
				ui.Init(dpt);
			}
		}

		OnDroneFocused.AddListener(DroneFocused);
		ScrollRectSnap.OnPageChanged.AddListener(OnPageChanged);

		// Focus starts on the last entry. Max keeps the index at 0 when the database is empty.
		FocusedDroneIdx = Mathf.Max(0, Drones.Count - 1);
		ScrollRectSnap.Refresh(Drones.Count);
		// SnapCount++ > 0 is false on the first Refresh and true on every later one.
		ScrollRectSnap.SnapTo(FocusedDroneIdx, SnapCount++ > 0);

		if (Background != null)
		{
			var rh = Background.rectTransform.rect.height;
			var rw = Background.rectTransform.rect.width;
			var sw = BackgroundAspect * rh;
			// sw is the width the texture would need at this height. Example: height 100 and width
			// 200 give sw ≈ 162, rw/sw ≈ 1.234 and ns ≈ 0.117, so u runs from -0.117 to 1.0.
			var ns = 0.5f * (rw / sw - 1.0f);
			Background.uvRect = new Rect(-ns, 0.0f, 1.0f + ns, 1.0f);
		}

		// Announces the starting drone, so DroneFocused and outside listeners such as
		// PurchasePanel draw it.
		OnDroneFocused.Fire(Slot, FocusedDrone);
	}

	protected void OnDestroy()
	{
		OnDroneFocused.RemoveListener(DroneFocused);
		ScrollRectSnap.OnPageChanged.RemoveListener(OnPageChanged);
	}

	private void DroneFocused(int slot, DroneTemplate drone)
	{
		// Reads FocusedDrone instead of the drone argument. Every Fire call in this class passes
		// FocusedDrone, so the two match.
		if (DroneName != null)
		{
			DroneName.text = FocusedDrone == null ?
                Lang.Tran("EmptyDroneSlot") : 
                Lang.Tran(FocusedDrone.name);

			var focusedDrone = GameConfigHandler.Instance.GetDroneIfOwned(App.Instance.Profile.Garage, FocusedDrone);
			// Stars are shown only for drones the player owns. The count comes from the first
			// upgrade entry.
			DroneStarRoot.SetActive(focusedDrone != null);

			if (focusedDrone != null)
			{
				DroneStarCount.text = focusedDrone.Upgrades[0].stars.ToString();
			}
		}
	}

	private void OnPageChanged(int page)
	{
		// Ignores pages outside the list.
		if (page < 0 || page >= Drones.Count)
		{
			return;
		}

		// Repeated reports of the same page don't refire the focus event.
		if (FocusedDroneIdx == page)
		{
			return;
		}

		FocusedDroneIdx = page;
		OnDroneFocused.Fire(Slot, FocusedDrone);
	}

	public void NextDrone()
	{
		ScrollRectSnap.SnapToNext();
	}

	public void PrevDrone()
	{
		ScrollRectSnap.SnapToPrevious();
	}
}
