/*
 * Component exposing Setup, which takes a PlayerBuffTemplate and leaves the object's state
 * unchanged.
 */
using com.torvinex.pangolin.config;
using UnityEngine;

public class PermanentBoost : MonoBehaviour
{
	public void Setup(PlayerBuffTemplate template)
	{
	}
}
