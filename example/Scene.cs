/*
 * Builds every object the game's scripts look up by name or are handed, fills their fields with
 * blank clips, textures and effect templates, and then drives the engine host one frame at a time.
 * Build wires the objects in order, because some helpers read fields that were set just before
 * them, and it ends by running one frame. Frames, Tap and Swipe are the only calls that advance
 * time and the pointer. Every pointer change is followed by at least one frame, and each y given
 * from the top is turned into one counted from the bottom by subtracting it from Screen.height.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds the scene the game's scripts expect, as Unity would load it, and hands in the pointer.
/// Points are in pixels from the top left corner, as a window shows them.
/// </summary>
public static class Scene {
	/// <summary>
	/// Every frame advances by this fixed step, so "frames 30" runs one second of game time.
	/// </summary>
	public const float FrameTime = 1f / 30f;

	/// <summary>
	/// A new scene, with its first frame run. The UIManager starts before the scripts that ask it
	/// for fonts and sprites, and the fodder templates before the Dispatcher, which turns them off.
	/// </summary>
	public static void Build() {
		Host.Clear();

		UIManagerScript ui = new GameObject("UIManager").AddComponent<UIManagerScript>();
		// Each font's texture is named after the font, but its description is loaded from the
		// resource named by the second argument, so FontScore and FontScore2 share the FontScore
		// description.
		ui.bitmapFont = new BitmapFont[] { Font("FontScore", "FontScore", 240, 32), Font("FontScore2", "FontScore", 240, 32), Font("FontSmall", "FontSmall", 174, 16) };
		// A strip's texture is frames times frame width wide: Strike is 6 × 40 = 240 by 40 pixels,
		// and its chapters run frames 0–0, 0–5, 5–5 and 5–0. Every menu button is a single 200 ×
		// 48 frame.
		ui.spriteStrip = new SpriteStrip[] {
			Strip("Pause", 4, 64, 64, 0.1f),
			Strip("Strike", 6, 40, 40, 0.05f, Chapter("NoStrike", 0, 0), Chapter("AddStrike", 0, 5), Chapter("Strike", 5, 5), Chapter("RemoveStrike", 5, 0)),
			Strip("Classic", 1, 200, 48, 0f), Strip("Timed", 1, 200, 48, 0f), Strip("Options", 1, 200, 48, 0f),
			Strip("Help", 1, 200, 48, 0f), Strip("About", 1, 200, 48, 0f), Strip("Back", 1, 200, 48, 0f),
			Strip("Resume", 1, 200, 48, 0f), Strip("Quit", 1, 200, 48, 0f)
		};
		ui.screenSizeMapping = new ScreenSizeMapping[0];

		GameObject app = new GameObject("AppManager");
		app.AddComponent<AppManagerScript>();

		GameObject game = new GameObject("GameManager");
		GameManagerScript gameManager = game.AddComponent<GameManagerScript>();
		// Each effect is its own template built by Effect: a DestroyScript parent with one
		// emitting child.
		gameManager.effectComboX3 = Effect("ComboX3");
		gameManager.effectComboX4 = Effect("ComboX4");
		gameManager.effectComboX5 = Effect("ComboX5");
		gameManager.effectComboX6 = Effect("ComboX6");
		gameManager.effectComboX7 = Effect("ComboX7");
		gameManager.effectComboX8 = Effect("ComboX8");
		gameManager.effectComboX9 = Effect("ComboX9");
		gameManager.effectBonus = Effect("Bonus");
		gameManager.effectX2 = Effect("X2");
		gameManager.effectX4 = Effect("X4");
		gameManager.effectScoreMultiplier = Effect("ScoreMultiplier");
		gameManager.effectScoreMultiplierX2 = Effect("ScoreMultiplierX2");
		gameManager.effectScoreMultiplierX4 = Effect("ScoreMultiplierX4");
		gameManager.uiGenericShortClip = new AudioClip("ui-short", 0.2f);
		gameManager.slowMoObject = Prop("SlowMo", new Vector3(0, 4, -11));

		SoundPlayerScript sound = new GameObject("SoundPlayer").AddComponent<SoundPlayerScript>();
		sound.soundGroupCut = Sounds("cut", 3);
		sound.soundGroupLaunch = Sounds("launch", 2);
		sound.soundGroupFart = Sounds("fart", 3);
		sound.soundGroupSwoosh = Sounds("swoosh", 2);
		sound.soundGroupMissedCheese = Sounds("missed-cheese", 1);
		sound.soundGroupGameLose = Sounds("game-lose", 1);
		sound.soundGroupFrenzy = Sounds("frenzy", 1);
		sound.soundGroupFreeze = Sounds("freeze", 1);
		sound.soundGroupCombo = Sounds("combo", 2);
		sound.soundGroupUnlock = Sounds("unlock", 1);
		sound.soundGroupScoreMultiplier = Sounds("score-multiplier", 1);
		sound.soundGroupApology = Sounds("apology", 3);
		sound.soundGroupCheer = Sounds("cheer", 2);
		sound.soundGroupGrunt = Sounds("grunt", 2);
		sound.soundGroupPositive = Sounds("positive", 2);

		GameObject cameraMain = new GameObject("CameraMain");
		cameraMain.AddComponent<Camera>();
		// The Camera component goes on CameraMain before CameraScript, and it is the only Camera
		// built, so Camera.main, and with it SliceScript's rays, resolves to this object.
		CameraScript camera = cameraMain.AddComponent<CameraScript>();
		camera.cameraMenu = Marker("CameraMenu", new Vector3(0, 24, -12), Quaternion.identity);
		camera.cameraGame = Marker("CameraGame", new Vector3(0, 4, -12), Quaternion.identity);
		camera.cameraOptions = Marker("CameraOptions", new Vector3(20, 24, -12), Quaternion.Euler(0, 30, 0));
		camera.cameraHelp = Marker("CameraHelp", new Vector3(-20, 24, -12), Quaternion.Euler(0, -30, 0));
		camera.cameraAbout = Marker("CameraAbout", new Vector3(0, 40, -12), Quaternion.Euler(-20, 0, 0));
		camera.mainMenuGeometry = Prop("MenuGeometry", new Vector3(0, 24, 0));
		camera.gameGeometry = Prop("GameGeometry", new Vector3(0, 4, 5));
		cameraMain.AddComponent<SliceScript>();

		Transform fodderGroup = new GameObject("Fodder").transform;
		Transform chunkGroup = new GameObject("FodderChunks").transform;
		// One template is made for each listed fodder type, seven in all. Each is a layer-8 body
		// with a default sphere collider, its own slice effect and two chunks.
		foreach (DispatcherScript.FodderType type in new DispatcherScript.FodderType[] {
				DispatcherScript.FodderType.STANDARD, DispatcherScript.FodderType.SMALL, DispatcherScript.FodderType.BOMB,
				DispatcherScript.FodderType.SLOWMO, DispatcherScript.FodderType.FRENZY, DispatcherScript.FodderType.BONUS,
				DispatcherScript.FodderType.MULTISLICE }) {
			FodderScript fodder = Body(type.ToString(), fodderGroup).AddComponent<FodderScript>();
			fodder.gameObject.AddComponent<SphereCollider>();
			fodder.type = type;
			fodder.dateActivated = "";
			fodder.dateDeactivated = "";
			fodder.gameManager = game;
			fodder.appManager = app;
			// The effect name joins the enum name and "Slice", as in "BOMBSlice"; chunk names are
			// built the same way, as in "BOMBChunk1".
			fodder.effectSlice = Effect(type + "Slice");
			// Chunk copies gameManager, appManager and effectSlice from the fodder and reads its
			// type, so these two calls must stay after the assignments above.
			fodder.chunk1 = Chunk(type + "Chunk1", chunkGroup, fodder);
			fodder.chunk2 = Chunk(type + "Chunk2", chunkGroup, fodder);
		}

		Transform obstructionGroup = new GameObject("Obstructions").transform;
		// Enum.GetValues yields every ObstructionType, so one obstruction is made for each, on
		// layer 11 with a sphere of radius 1.
		foreach (ObstructionScript.ObstructionType type in Enum.GetValues(typeof(ObstructionScript.ObstructionType))) {
			GameObject go = new GameObject(type.ToString());
			go.transform.parent = obstructionGroup;
			go.layer = 11;
			go.AddComponent<SphereCollider>().radius = 1f;
			go.AddComponent<MeshRenderer>();
			ObstructionScript obstruction = go.AddComponent<ObstructionScript>();
			obstruction.type = type;
			obstruction.gameManager = game;
		}

		GameObject dispatcher = new GameObject("Dispatcher");
		DispatcherScript dispatcherScript = dispatcher.AddComponent<DispatcherScript>();
		dispatcherScript.fodderGroup = fodderGroup;
		dispatcherScript.fodderChunksGroup = chunkGroup;
		dispatcherScript.obstructionGroup = obstructionGroup;
		// Seven nodes with ids 0 to 6 are placed under the Dispatcher; the last three arguments go
		// unchanged into each node's angle fields.
		Node(dispatcher, 0, new Vector3(-4, 0, 0), 0, 15, 0);
		Node(dispatcher, 1, new Vector3(0, 0, 0), -10, 10, 0);
		Node(dispatcher, 2, new Vector3(4, 0, 0), -15, 0, 0);
		Node(dispatcher, 3, new Vector3(-10, 5, 0), 0, 0, 10);
		Node(dispatcher, 4, new Vector3(10, 5, 0), 0, 0, -10);
		Node(dispatcher, 5, new Vector3(0, 12, 0), 0, 0, 0);
		Node(dispatcher, 6, new Vector3(0, -3, 0), 0, 0, 0);

		GameObject stats = new GameObject("Stats");
		stats.AddComponent<GUIText>();
		stats.AddComponent<StatsScript>();
		GameObject fps = new GameObject("FPS");
		fps.AddComponent<GUIText>();
		fps.AddComponent<FPSScript>();

		Frames(1);
	}

	private static BitmapFont Font(string name, string description, int width, int height) {
		BitmapFont font = new BitmapFont();
		font.name = name;
		font.fontTexture = Art(name, width, height);
		// Resources.Load gives null when no file matches, and that null is stored as the
		// description unchanged.
		font.fontDescription = Resources.Load(description);
		return font;
	}

	private static SpriteStrip Strip(string name, int frames, int frameWidth, int height, float frameTime, params SpriteStripChapter[] chapters) {
		SpriteStrip strip = new SpriteStrip();
		strip.name = name;
		strip.texture = Art(name, frames * frameWidth, height);
		strip.numFrames = frames;
		strip.frameTime = frameTime;
		strip.chapter = chapters;
		return strip;
	}

	private static SpriteStripChapter Chapter(string name, int startFrame, int endFrame) {
		SpriteStripChapter chapter = new SpriteStripChapter();
		chapter.name = name;
		chapter.startFrame = startFrame;
		chapter.endFrame = endFrame;
		return chapter;
	}

	// Blank placeholder art.
	private static Texture Art(string name, int width, int height) {
		// Only the size and the name are recorded; no pixels are held.
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}

	private static SoundGroup Sounds(string name, int count) {
		SoundGroup group = new SoundGroup();
		group.clip = new AudioClip[count];
		// Clip names count from 1 and each clip is 0.5 s long; for example, Sounds("launch", 2)
		// gives launch1 and launch2 with a pitch variance of 0.1.
		for (int i = 0; i < count; i++) group.clip[i] = new AudioClip(name + (i + 1), 0.5f);
		group.pitchVariance = 0.1f;
		return group;
	}

	// A particle effect: its children emit, and it goes once they are gone.
	private static Transform Effect(string name) {
		// The DestroyScript sits on the parent, while the ParticleEmitter and ParticleAnimator sit
		// on a child named with "Particles" appended; callers get the parent's transform.
		GameObject effect = new GameObject(name);
		effect.AddComponent<DestroyScript>();
		GameObject particles = new GameObject(name + "Particles");
		particles.transform.parent = effect.transform;
		particles.AddComponent<ParticleEmitter>();
		particles.AddComponent<ParticleAnimator>();
		return effect.transform;
	}

	/// <summary>
	/// A bare transform at the given pose; Prop builds on it and adds a MeshRenderer.
	/// </summary>
	private static Transform Marker(string name, Vector3 position, Quaternion rotation) {
		Transform marker = new GameObject(name).transform;
		marker.position = position;
		marker.rotation = rotation;
		return marker;
	}

	private static Transform Prop(string name, Vector3 position) {
		Transform prop = Marker(name, position, Quaternion.identity);
		prop.gameObject.AddComponent<MeshRenderer>();
		return prop;
	}

	// A flying body: layer 8, as the Dispatcher's pause and reset look for.
	private static GameObject Body(string name, Transform group) {
		GameObject go = new GameObject(name);
		go.transform.parent = group;
		go.layer = 8;
		go.AddComponent<Rigidbody>();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// Only multislice chunks can be sliced, and they float before they fall.
	private static Transform Chunk(string name, Transform group, FodderScript fodder) {
		// Body puts the chunk on layer 8 with a Rigidbody, like the fodder. Only the multislice
		// branch adds a collider, so the raycast has nothing to hit on any other chunk.
		GameObject go = Body(name, group);
		FodderChunkScript chunk = go.AddComponent<FodderChunkScript>();
		chunk.gameManager = fodder.gameManager;
		chunk.appManager = fodder.appManager;
		chunk.effectSlice = fodder.effectSlice;
		if (fodder.type == DispatcherScript.FodderType.MULTISLICE) {
			go.AddComponent<SphereCollider>();
			chunk.antiGravity = true;
		}
		return go.transform;
	}

	private static void Node(GameObject dispatcher, int id, Vector3 position, float angleMinimum, float angleMaximum, float obstructionAngle) {
		GameObject go = new GameObject("Node" + id);
		go.transform.parent = dispatcher.transform;
		go.transform.position = position;
		DispatchNodeScript node = go.AddComponent<DispatchNodeScript>();
		node.nodeID = id;
		node.dispatchAngleMinimum = angleMinimum;
		node.dispatchAngleMaximum = angleMaximum;
		node.obstructionAngle = obstructionAngle;
	}

	public static void Frames(int count) {
		// Each pass is one Host.Frame of FrameTime; a count of zero or less runs nothing.
		for (int i = 0; i < count; i++) Host.Frame(FrameTime);
	}

	/// <summary>
	/// A press and a release at one point.
	/// </summary>
	public static void Tap(float x, float y) {
		// The point is flipped to count from the bottom: on a screen 480 high, "tap 100 200"
		// presses at (100, 280). The press and the release each get their own frame, so a tap
		// takes two frames.
		Host.Pointer(x, Screen.height - y, true);
		Frames(1);
		Host.Pointer(x, Screen.height - y, false);
		Frames(1);
	}

	/// <summary>
	/// Held from one point to the other, a frame for every 20 pixels or less, then released.
	/// </summary>
	public static void Swipe(float x1, float y1, float x2, float y2) {
		// Steps is the distance divided by 20 and rounded up, but never less than 2. From (0,0) to
		// (100,0) it is 5, so the points 0, 20, …, 100 are held over six frames and the release
		// adds a seventh. A 10-pixel swipe still gets 2 steps and three held frames.
		int steps = Math.Max(2, (int)Math.Ceiling(Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) / 20));
		for (int i = 0; i <= steps; i++) {
			// Because i runs from 0 through steps inclusive, the first held point is exactly the
			// start and the last is exactly the end.
			Host.Pointer(x1 + (x2 - x1) * i / steps, Screen.height - (y1 + (y2 - y1) * i / steps), true);
			Frames(1);
		}
		// The release comes at the end point, after the last held frame.
		Host.Pointer(x2, Screen.height - y2, false);
		Frames(1);
	}
}
