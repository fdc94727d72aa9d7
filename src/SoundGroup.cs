using UnityEngine;

/// <summary>
/// The clips one SoundType picks from, set in the inspector; Init fills the runtime fields.
/// </summary>
[System.Serializable]
public class SoundGroup {
	public AudioClip[] clip;
	public float pitchVariance;

	[System.NonSerialized]
	public int length;
	/// <summary>
	/// -1 until a clip of the group has played.
	/// </summary>
	[System.NonSerialized]
	public int lastPlayed;

	public void Init() {
		length = clip.Length;
		lastPlayed = -1;
	}
}
