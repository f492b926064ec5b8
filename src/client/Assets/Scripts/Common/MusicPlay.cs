/*
 * Starts its serialized music event through App's Sound on Start.
 */
using UnityEngine;

public class MusicPlay : MonoBehaviour
{
	[SerializeField]
	private string MusicEvent;
	
	void Start ()
	{
		App.Instance.Sound.PlayMusic(MusicEvent);
	}
}
