using UnityEngine;

/// <summary>
/// The effect needs an AudioSource on the same object, so Unity adds one with this component.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Audio/Sound Theme Custom Effect")]
public class SoundThemeCustomEffect : MonoBehaviour
{
	//Set this to true to prevent it from reregistering itself if it's already registered
	//This is mostly used in the editor
	[HideInInspector]
	public bool alreadyRegistered = false;

	//This is to let the sound theme manager know how long it needs to stick around after
	//the sound has ended.  For example, if you were doing reverb tails, you'd want this
	//to be non-zero.  By default it's half a second.
	public float extraEventLifetime = 0.5f;

	//Call most awake or start functions here, it's better
	void Awake ()
	{
		// Registers each time Awake runs on an instance.
		SoundThemeManager.RegisterCustomEffect(this);
	}
}
