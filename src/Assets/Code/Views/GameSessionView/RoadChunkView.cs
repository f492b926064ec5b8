/*
 * Builds pooled road-chunk views and keeps each one sized and placed from its model every tick.
 * MakeView chooses the prefab, takes an instance from the pool, and binds the model and pool
 * through Init. Tick scales the sprite so its height matches the template length, then moves it to
 * the runner's location. OnPoolSleep drops the model when the instance goes back to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.torvinex.utils;
using com.torvinex.pangolin.config;

public class RoadChunkView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public bool BlendChunk;

	public RoadChunkModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
    public PooledGameObject PooledObject { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

	public static RoadChunkView MakeView(RoadChunkModel model, GameObject parent, GameObjectPool pool)
	{
        // Transition chunks take their prefab from the zone, but the blend step below still reads
        // model.Template for its bottom texture.
        var template = model.IsTransition ? model.Zone.transitionChunk : model.Template;
        var prefab = ResourceCache.Load<GameObject>(template.prefab);
        if (prefab == null)
        {
            Debug.LogWarning("FAILED to load " + template.prefab);
            return null;
        }
        
		var instance = pool.TryGet(prefab, null);
		var view = instance.gameObject.GetComponent<RoadChunkView>();
		view.Init(model, pool);
		view.transform.SetParent(parent.transform, false);

        // A blend chunk shows the last chunk template's sprite as its main sprite and gets the
        // current template's texture as _MainTex2, so its shader can mix the two. Reading
        // .material gives this renderer its own material copy.
        if (view.BlendChunk)
        {
            var bottomPrefab = ResourceCache.Load<GameObject>(model.Template.prefab);
            var topPrefab = ResourceCache.Load<GameObject>(model.GameSession.LastRoadChunkTemplate.prefab);
            var bottomSprite = bottomPrefab.GetComponentInChildren<SpriteRenderer>();
            var topSprite = topPrefab.GetComponentInChildren<SpriteRenderer>();
            var viewSprite = view.GetComponentInChildren<SpriteRenderer>();
            viewSprite.sprite = topSprite.sprite;
            viewSprite.material.SetTexture("_MainTex2", bottomSprite.sprite.texture);
        }
		return view;
	}

	public void OnPoolAwake()
	{
        if (PooledObject == null)
            PooledObject = GetComponent<PooledGameObject>();		
	}

	public void OnPoolSleep()
	{
		Model = null;
	}

	protected void Start()
	{
		Sprite = GetComponent<SpriteRenderer>();
	}

	public void Init(RoadChunkModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
	}

	public void Tick(float deltaTime)
	{
		// Sprite is assigned in Start, so any tick that arrives before Start does nothing.
		if (!Sprite) return;
		// Example: a sprite 5.12 units tall gives unityScale 512, and a template length of 1024
		// then gives view_scale 2 and a uniform scale of 200.
		float unityScale = Sprite.sprite.bounds.size.y * 100;	
		float view_scale = Model.Template.length / unityScale;
		float entity_size = 100.0f * view_scale;
		transform.localScale = new Vector3( entity_size, entity_size, 1.0f );
        transform.position = Model.Runner.Location;
	}

    GameObject IPoolableGameObject.gameObject
    {
        get { return gameObject; }
    }
}
