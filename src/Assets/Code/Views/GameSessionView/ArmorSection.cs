using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One armour panel of a vehicle: its sprite on the vehicle in the race, its image in the garage, and the sprite of
/// each armour layer
/// </summary>
[Serializable]
public class ArmorSection
{
	public SpriteRenderer SpriteRenderer;
	public Image SpriteUI;
	public Sprite[] Levels;
}
