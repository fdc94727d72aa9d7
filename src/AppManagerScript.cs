/*
 * Turns released taps into menu actions and draws the matching buttons. Start finds the
 * GameManager, UIManager, CameraMain and SoundPlayer objects by name and caches sprite and font
 * indices, so it must run before OnGUI or Update use them. GetButtons and GetButtonsTop derive one
 * layout from the current MenuState. OnGUI draws that layout and Update hit-tests it, then
 * PressButton moves the camera, starts, resumes or quits the game, and sets the next state. Update
 * also counts down delayed sound bites, and the public methods pass sounds, achievements and
 * scores on to the sound player and OpenFeint.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The app's menus, drawn as single-frame sprites through UIManagerScript, and its link to the
/// sound player and the game network.
/// </summary>
public class AppManagerScript : MonoBehaviour {
	public enum MenuState {MENU, GAME, PAUSED, GAMEOVER, OPTIONS, HELP, ABOUT};

	/// <summary>
	/// The spacing is added after every button, the last one included, both when drawing and when
	/// totalling the stack's height.
	/// </summary>
	public int buttonSpacing = 16;

	// external references
	private GameObject gameManager;
	private GameManagerScript gameManagerScript;
	private GameObject uiManager;
	private UIManagerScript uiManagerScript;
	private GameObject cameraMain;
	private CameraScript cameraMainScript;
	private GameObject soundPlayer;
	private SoundPlayerScript soundPlayerScript;

	private MenuState state;

	private int spriteClassic;
	private int spriteTimed;
	private int spriteOptions;
	private int spriteHelp;
	private int spriteAbout;
	private int spriteBack;
	private int spriteResume;
	private int spriteQuit;
	private int fontScoreIndex;
	private int fontBestIndex;

	// sound bites waiting for their delay to run out
	private List<SoundPlayerScript.SoundType> soundBiteType = new List<SoundPlayerScript.SoundType>();
	/// <summary>
	/// These are parallel lists: entry i of each belongs to the same bite, and both are added to
	/// and removed from together so their indices stay aligned.
	/// </summary>
	private List<float> soundBiteDelay = new List<float>();

	void Start () {
		gameManager = GameObject.Find("GameManager");
		gameManagerScript = gameManager.GetComponent<GameManagerScript>();
		uiManager = GameObject.Find("UIManager");
		uiManagerScript = uiManager.GetComponent<UIManagerScript>();
		cameraMain = GameObject.Find("CameraMain");
		cameraMainScript = cameraMain.GetComponent<CameraScript>();
		soundPlayer = GameObject.Find("SoundPlayer");
		soundPlayerScript = soundPlayer.GetComponent<SoundPlayerScript>();

		// These names match the strips Scene builds. The indices are fixed from here on, and
		// PressButton tells buttons apart by comparing against them.
		spriteClassic = uiManagerScript.GetSpriteIndex("Classic");
		spriteTimed = uiManagerScript.GetSpriteIndex("Timed");
		spriteOptions = uiManagerScript.GetSpriteIndex("Options");
		spriteHelp = uiManagerScript.GetSpriteIndex("Help");
		spriteAbout = uiManagerScript.GetSpriteIndex("About");
		spriteBack = uiManagerScript.GetSpriteIndex("Back");
		spriteResume = uiManagerScript.GetSpriteIndex("Resume");
		spriteQuit = uiManagerScript.GetSpriteIndex("Quit");
		fontScoreIndex = uiManagerScript.GetFontIndex("FontScore");
		fontBestIndex = uiManagerScript.GetFontIndex("FontSmall");

		state = MenuState.MENU;
	}

	public void SetState (MenuState newState) {
		state = newState;
	}

	/// <summary>
	/// The buttons of the current state, top to bottom.
	/// </summary>
	private int[] GetButtons () {
		// GAME and GAMEOVER fall through to an empty array, so in those states no buttons are
		// drawn or hit-tested.
		if (state == MenuState.MENU) {
			return new int[] {spriteClassic, spriteTimed, spriteOptions, spriteHelp, spriteAbout};
		} else if (state == MenuState.PAUSED) {
			return new int[] {spriteResume, spriteQuit};
		} else if (state == MenuState.OPTIONS || state == MenuState.HELP || state == MenuState.ABOUT) {
			return new int[] {spriteBack};
		}
		return new int[0];
	}

	/// <summary>
	/// The buttons stack down the middle of the screen, centred; this is the top of the first.
	/// </summary>
	private int GetButtonsTop (int[] buttons) {
		// Each button counts its height plus the spacing. If the five menu buttons are 48 high,
		// height is 5 × 64 = 320, and on a 480-high screen the first top is (480 − 320) / 2 = 80.
		int height = 0;
		for (int i = 0; i < buttons.Length; i++) {
			height += uiManagerScript.GetSpriteHeight(buttons[i]) + buttonSpacing;
		}
		return (Screen.height - height) / 2;
	}

	void OnGUI () {
		int[] buttons = GetButtons();
		// Drawing walks the same layout as the hit test in Update, so a button can only be pressed
		// where it is drawn.
		int y = GetButtonsTop(buttons);
		for (int i = 0; i < buttons.Length; i++) {
			uiManagerScript.DrawSprite(buttons[i], Screen.width / 2, y, UIManagerScript.AlignmentHorizontal.CENTER, UIManagerScript.AlignmentVertical.TOP);
			y += uiManagerScript.GetSpriteHeight(buttons[i]) + buttonSpacing;
		}

		if (state == MenuState.GAMEOVER) {
			// Both scores are anchored at the screen's middle line: the last score is
			// bottom-aligned above it and the best score top-aligned below it.
			uiManagerScript.DrawText(gameManagerScript.GetLastScore().ToString(), fontScoreIndex, Screen.width / 2, Screen.height / 2, UIManagerScript.AlignmentHorizontal.CENTER, UIManagerScript.AlignmentVertical.BOTTOM);
			// The score is appended directly after the localized text, with no separator added.
			uiManagerScript.DrawText(LocaleManager.Instance.GetString("IDS_BEST_SCORE") + gameManagerScript.GetBestScore().ToString(), fontBestIndex, Screen.width / 2, Screen.height / 2, UIManagerScript.AlignmentHorizontal.CENTER, UIManagerScript.AlignmentVertical.TOP);
		}
	}

	void Update () {
		// Bites count down every frame before the tap test, so their delays keep running when
		// there is no tap.
		UpdateSoundBites();

		// Touch handling, as in GameManagerScript.UpdateUI
		bool touchedScreen = false;
		Vector2 touchPos = new Vector2();

		// On the iPhone only the first touch counts, and only in the frame its phase is Ended;
		// elsewhere the left mouse button's release counts. Either way a button acts on release,
		// not on press.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if (Input.touchCount > 0) {
				Touch touch = Input.GetTouch(0);

				touchedScreen = (touch.phase == TouchPhase.Ended);
				touchPos = touch.position;
			}
		} else {
			touchedScreen = Input.GetMouseButtonUp(0);

			if (touchedScreen) {
				touchPos = Input.mousePosition;
			}
		}

		if (!touchedScreen) {
			return;
		}

		// The buttons are placed from the top left, so y is flipped before the hit test.
		touchPos.y = Screen.height - touchPos.y;

		// Any tap leaves the game over screen.
		if (state == MenuState.GAMEOVER) {
			// Leaving game over resets the game and sends the camera back to the menu before the
			// menu buttons show again.
			gameManagerScript.ResetGame();
			cameraMainScript.SetState(CameraScript.CameraState.MENU);
			state = MenuState.MENU;
			return;
		}

		int[] buttons = GetButtons();
		int y = GetButtonsTop(buttons);
		for (int i = 0; i < buttons.Length; i++) {
			int width = uiManagerScript.GetSpriteFrameWidth(buttons[i]);
			int height = uiManagerScript.GetSpriteHeight(buttons[i]);

			// The comparisons are strict and width / 2 is integer division. A 200-wide button on a
			// 480-wide screen takes x strictly between 140 and 340, and points on its top or
			// bottom edge or in the spacing gap hit nothing.
			if (Mathf.Abs(touchPos.x - Screen.width / 2) < width / 2 && touchPos.y > y && touchPos.y < y + height) {
				PressButton(buttons[i]);
				// At most one button is pressed per tap.
				break;
			}
			y += height + buttonSpacing;
		}
	}

	private void PressButton (int button) {
		if (button == spriteClassic) {
			StartGame(GameManagerScript.GameType.STANDARD);
		} else if (button == spriteTimed) {
			StartGame(GameManagerScript.GameType.TIMED);
		} else if (button == spriteOptions) {
			ShowView(CameraScript.CameraState.OPTIONS, MenuState.OPTIONS);
		} else if (button == spriteHelp) {
			ShowView(CameraScript.CameraState.HELP, MenuState.HELP);
		} else if (button == spriteAbout) {
			ShowView(CameraScript.CameraState.ABOUT, MenuState.ABOUT);
		} else if (button == spriteBack) {
			ShowView(CameraScript.CameraState.MENU, MenuState.MENU);
		} else if (button == spriteResume) {
			// Resume hands control back to the game manager and leaves state unchanged here.
			gameManagerScript.ResumeGame();
		} else if (button == spriteQuit) {
			// Quit ends the game before resetting it, then shows the menu.
			gameManagerScript.QuitGame();
			gameManagerScript.ResetGame();
			ShowView(CameraScript.CameraState.MENU, MenuState.MENU);
		}
	}

	private void StartGame (GameManagerScript.GameType type) {
		// Achievement state is refreshed and checked before the camera moves and the game starts.
		// State becomes GAME last, which empties the button list.
		gameManagerScript.UpdateAchievementUnlocked();
		gameManagerScript.VerifyAchievements();
		cameraMainScript.SetState(CameraScript.CameraState.GAME);
		gameManagerScript.StartGame(type);
		state = MenuState.GAME;
	}

	private void ShowView (CameraScript.CameraState cameraState, MenuState menuState) {
		cameraMainScript.SetState(cameraState);
		state = menuState;
	}

	public void PlaySoundEvent (SoundPlayerScript.SoundType type) {
		soundPlayerScript.PlaySoundClip(type);
	}

	/// <summary>
	/// Plays the sound after a random delay between the two, in seconds.
	/// </summary>
	public void PlaySoundBite (SoundPlayerScript.SoundType type, float minimumDelay, float maximumDelay) {
		soundBiteType.Add(type);
		// Random.Range on floats picks a delay between the two bounds, which UpdateSoundBites then
		// counts down.
		soundBiteDelay.Add(Random.Range(minimumDelay, maximumDelay));
	}

	private void UpdateSoundBites () {
		// The loop runs backward so that RemoveAt never shifts an unvisited entry into an index
		// already passed. At 1/30 s per frame, a 0.05 s delay is 0.0167 after one frame and below
		// zero after the second, when the sound plays.
		for (int i = soundBiteDelay.Count - 1; i >= 0; i--) {
			soundBiteDelay[i] -= Time.deltaTime;
			if (soundBiteDelay[i] <= 0) {
				PlaySoundEvent(soundBiteType[i]);
				soundBiteType.RemoveAt(i);
				soundBiteDelay.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// A one-shot object plays the clip and is destroyed once the clip's length has passed.
	/// </summary>
	public void PlayAudioClip (AudioClip clip) {
		GameObject go = new GameObject("One shot audio");
		AudioSource audioSource = go.AddComponent<AudioSource>();
		audioSource.clip = clip;
		audioSource.Play();
		// The object is destroyed once the clip's length has passed, 0.2 s for ui-short.
		Destroy(go, clip.length);
	}

	public bool IsAchievementUnlocked (string id) {
		// The string id must parse as an integer or int.Parse throws. The achievement counts as
		// unlocked only when the field reads exactly "1".
		return OpenFeint.GetAchivementElementByIdAndField(int.Parse(id), "isUnlocked") == "1";
	}

	public void UnlockAchievement (int id) {
		OpenFeint.UnlockAchievement(id);
	}

	public void SubmitScore (string leaderboardID, int score) {
		OpenFeint.SubmitScore(leaderboardID, score);
	}
}
