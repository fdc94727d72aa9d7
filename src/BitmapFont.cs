using UnityEngine;

//A simple class to simplify the setup of the font
[System.Serializable]
public class BitmapFont {
	public string name;
	public Texture fontTexture;
	/// <summary>
	/// Typed as Object so any asset can be assigned in the inspector.
	/// </summary>
	public Object fontDescription;
}
