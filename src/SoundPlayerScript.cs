/*
 * Plays a randomly chosen clip from one of fifteen sound groups, selected by a SoundType value.
 * Start initializes every group, so PlaySoundClip should only be called after Start has run. Each
 * call maps the type to its group and picks a clip index that differs from that group's previous
 * pick when the group has more than one. It records that pick on the group and plays the clip on a
 * new temporary AudioSource with a randomly varied pitch.
 */
using UnityEngine;

public class SoundPlayerScript : MonoBehaviour {
	public SoundGroup soundGroupCut;
	public SoundGroup soundGroupLaunch;
	public SoundGroup soundGroupFart;
	public SoundGroup soundGroupSwoosh;
	public SoundGroup soundGroupMissedCheese;
	public SoundGroup soundGroupGameLose;
	public SoundGroup soundGroupFrenzy;
	public SoundGroup soundGroupFreeze;
	public SoundGroup soundGroupCombo;
	public SoundGroup soundGroupUnlock;
	public SoundGroup soundGroupScoreMultiplier;
	public SoundGroup soundGroupApology;
	public SoundGroup soundGroupCheer;
	public SoundGroup soundGroupGrunt;
	public SoundGroup soundGroupPositive;
	
	public enum SoundType {
		CUT, LAUNCH, FART, SWOOSH, MISSED_CHEESE, GAME_LOSE, FRENZY, FREEZE, COMBO, UNLOCK, SCORE_MULTIPLIER,
		APOLOGY, CHEER, GRUNT, POSITIVE
	};

	// Use this for initialization
	void Start() {
		soundGroupCut.Init();
		soundGroupLaunch.Init();
		soundGroupFart.Init();
		soundGroupSwoosh.Init();
		soundGroupMissedCheese.Init();
		soundGroupGameLose.Init();
		soundGroupFrenzy.Init();
		soundGroupFreeze.Init();
		soundGroupCombo.Init();
		soundGroupUnlock.Init();
		soundGroupScoreMultiplier.Init();
		soundGroupApology.Init();
		soundGroupCheer.Init();
		soundGroupGrunt.Init();
		soundGroupPositive.Init();
	}

	public void PlaySoundClip(SoundType type) {
		SoundGroup soundGroup;

		switch (type) {
			case SoundPlayerScript.SoundType.CUT: {
				soundGroup = soundGroupCut;
				break;
			}

			case SoundPlayerScript.SoundType.LAUNCH: {
				soundGroup = soundGroupLaunch;
				break;
			}

			case SoundPlayerScript.SoundType.FART: {
				soundGroup = soundGroupFart;
				break;
			}

			case SoundPlayerScript.SoundType.SWOOSH: {
				soundGroup = soundGroupSwoosh;
				break;
			}

			case SoundPlayerScript.SoundType.MISSED_CHEESE: {
				soundGroup = soundGroupMissedCheese;
				break;
			}

			case SoundPlayerScript.SoundType.GAME_LOSE: {
				soundGroup = soundGroupGameLose;
				break;
			}
			
			case SoundPlayerScript.SoundType.FRENZY: {
				soundGroup = soundGroupFrenzy;
				break;
			}
			
			case SoundPlayerScript.SoundType.FREEZE: {
				soundGroup = soundGroupFreeze;
				break;
			}
			
			case SoundPlayerScript.SoundType.COMBO: {
				soundGroup = soundGroupCombo;
				break;
			}
			
			case SoundPlayerScript.SoundType.UNLOCK: {
				soundGroup = soundGroupUnlock;
				break;
			}
			
			case SoundPlayerScript.SoundType.SCORE_MULTIPLIER: {
				soundGroup = soundGroupScoreMultiplier;
				break;
			}
			
			case SoundPlayerScript.SoundType.APOLOGY: {
				soundGroup = soundGroupApology;
				break;
			}

			case SoundPlayerScript.SoundType.CHEER: {
				soundGroup = soundGroupCheer;
				break;
			}

			case SoundPlayerScript.SoundType.GRUNT: {
				soundGroup = soundGroupGrunt;
				break;
			}

			// POSITIVE and any integer cast to SoundType outside the named values both end up
			// here, so an unexpected value still plays the positive group.
			default: {
				soundGroup = soundGroupPositive;
				break;
			}
		}

		//Randomly decide which index of the sound group to play
		//always ensure it's not the last one played.
		int index = 0;
		// With a length of one or less the index stays 0, since rerolling could never reach a
		// different value and the loop would not end.
		if (soundGroup.length > 1) {
			index = soundGroup.lastPlayed;
			// Seeding index with lastPlayed forces at least one draw. The integer Range excludes
			// its upper bound, so draws run from 0 to length minus one. For example, with length 3
			// and lastPlayed 2, it rerolls until it gets 0 or 1.
			while (index == soundGroup.lastPlayed) {
				index = Random.Range(0, soundGroup.length);
			}
		}

		soundGroup.lastPlayed = index;

		// A separate object per call lets overlapping sounds play without cutting each other off;
		// it is destroyed once the clip has played through at its pitch.
		GameObject go = new GameObject("One shot audio");
		AudioSource audioSource = go.AddComponent<AudioSource>();
		audioSource.clip = soundGroup.clip[index];
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		// A new AudioSource starts at pitch 1, so a pitchVariance of 0.1 gives a pitch anywhere
		// from 0.9 to 1.1.
		audioSource.pitch += Random.Range(-soundGroup.pitchVariance, soundGroup.pitchVariance);
		audioSource.Play();
		// Dividing by pitch matches the real playback time, so a 2-second clip played at pitch 0.8
		// is destroyed after 2.5 seconds.
		Destroy(go, soundGroup.clip[index].length / audioSource.pitch);
	}
}
