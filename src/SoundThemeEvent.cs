using UnityEngine;
using System;

[Serializable]
public class SoundThemeEvent
{
	public string name;

	//These are the potential clips we can play for this particular event
	public int percentChanceNone;			//0 to 100.
	public AudioClip[] clips;
	/// <summary>
	/// Not saved, so it is back to -1 (nothing played yet) after every load.
	/// </summary>
	[NonSerialized]
	public int lastClipPlayed = -1;

	//Optional Settings section
	public float pitchVariance;				//-n to n, might be good to do like 0.0n
	public string customEffect;				//name of custom function to call if we play this back
	public bool useLogarithmicRolloff;		//default is linear, it's dumb.
	/// <summary>
	/// Zero keeps the AudioSource's own distance.
	/// </summary>
	public float minDistanceOverride;		//if this is non-zero, we'll use this value
	public float maxDistanceOverride;		//if this is non-zero, we'll use this value
	public bool trackPositionAndLifetime;	//if true, the sound theme manager will track position and destroy it when it's done
}
