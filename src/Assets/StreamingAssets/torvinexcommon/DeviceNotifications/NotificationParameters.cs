/*
 * Plain data holder for a notification's per-platform texts, icon, colour and delivery time.
 */
using System;
using UnityEngine;

public class NotificationParameters
{
	public string  iosBody;
	public string  androidTicker;
	public string  androidTitle;
	public string  androidBody;
	public string  icon;
	public string  image;
	public Color32 backgroundColour;
	public DateTime notificationTime;
}
