/*
 * Plays a list of sprites on this object's SpriteRenderer at a set frame rate, with an optional
 * fade-in. Reset rewinds the timer, loop count and frame and turns the component back on. Update
 * moves through the frames and counts loops. When the last loop ends, the object either goes back
 * to the pool or simply stops updating. Each time the pool wakes the object, Reset runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.utils;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : MonoBehaviour, IPoolableGameObject {

	[SerializeField]
	private float FPS = 30f;

	[SerializeField]
	private List<Sprite> Sprites;

	[SerializeField]
	private int Loops;

    [SerializeField]
    private bool DestroyOnComplete;

    [SerializeField]
    private bool ResetOnEnable;

    private int Frame;
    private int LoopCount;
    private SpriteRenderer Sprite;

    private float Timer;

	public PooledGameObject PooledObject { get; private set; }

	public bool LoopsInfinitely
	{
		get { return Loops == -1; }
	}

    [SerializeField]
    private float FadeInDuration;

    private float TimeActive;

	private float Interval
	{
		get { return 1f / FPS; }
	}

	protected void Awake()
	{
		Sprite = GetComponent<SpriteRenderer>();
	}

    protected void OnEnable()
    {
        if (ResetOnEnable)
        {
            Reset();
        }
    }

    public void Reset()
    {
        TimeActive = 0;
        // Frame 0 is already showing, so the first timer step shows it again before moving on to
        // frame 1.
        Timer = Interval;
        LoopCount = 0;
        Frame = 0;
        Sprite.sprite = Sprites[0];
        enabled = true;        
    }

    protected void Update()
    {
        TimeActive += Time.deltaTime;
        if (FadeInDuration > 0 && TimeActive < FadeInDuration)
        {
            Color c = Sprite.color;
            c.a = Mathf.Clamp01(TimeActive / FadeInDuration);
            Sprite.color = c;
        }
		Timer -= Time.deltaTime;
		// The while loop catches up on long frames. At 30 FPS, a delta of 0.1 s runs about three
		// steps in a single Update.
		while (Timer <= 0)
		{
			Timer += Interval;
			Sprite.sprite = Sprites[Frame];

			if (++Frame >= Sprites.Count)
			{
				Frame -= Sprites.Count;

				// Loops counts the extra passes after the first one. With Loops = 2 the frames
				// play three times before finishing, and -1 repeats forever.
				if (LoopsInfinitely || LoopCount < Loops)
				{
					LoopCount++;
				}
				else
				{
					if (DestroyOnComplete)
					{
						GameObjectPool.Release(this);
					}
					else
					{
						// NOTE: Don't want to destroy, known usage of persistant effects
						enabled = false;
					}
				}
			}
		}
	}

    #region IPoolableGameObject

	public void OnPoolAwake()
	{
        if (PooledObject == null)
            PooledObject = GetComponent<PooledGameObject>();
        // Every time the pool reuses this object, the animation restarts from frame 0 and is
        // turned back on.
        Reset();
    }

    public void OnPoolSleep() {
    }

    #endregion

    #region Public Methods

    public int GetFrameCount()
    {
        return Sprites.Count;
    }

    public void SetFPS(float fps)
    {
        FPS = fps;
    }

    #endregion

    GameObject IPoolableGameObject.gameObject {
        get { return gameObject; }
    }
}
