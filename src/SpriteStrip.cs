using UnityEngine;

//A simple class to simplify setting up the animations
[System.Serializable]
public class SpriteStrip {
	public string name;
	public Texture texture;
	public int numFrames;
	public float frameTime;
	/// <summary>
	/// Named frame ranges within the strip, from startFrame to endFrame.
	/// </summary>
	public SpriteStripChapter[] chapter;
	
	//The following aren't set in the editor, they're set for faster
	//math at runtime
	[System.NonSerialized]
	public int textureWidth;
	/// <summary>
	/// Filled at runtime, so these stay 0 until set.
	/// </summary>
	[System.NonSerialized]
	public int textureHeight;
	[System.NonSerialized]
	public int frameWidth;
}

[System.Serializable]
public class SpriteStripChapter {
	public string name;
	public int startFrame;
	public int endFrame;
}
