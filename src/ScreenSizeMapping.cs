/*
 * Serializable name paired with two string values, one per screen-size label.
 */
using UnityEngine;

[System.Serializable]
public class ScreenSizeMapping {
	public string name;
	public string XGA;
	public string HVGA;
}
