using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one scene for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as a player would, in the example's scene.
/// </summary>
static class Play {
	public const float MenuX = 512, ClassicY = 248, TimedY = 312, OptionsY = 376, HelpY = 440, AboutY = 504;
	public const float BackY = 376, ResumeY = 344, QuitY = 408, PauseX = 32, PauseY = 32;

	static readonly string built = AppContext.BaseDirectory.TrimEnd('/');

	public static GameManagerScript Game { get { return GameObject.Find("GameManager").GetComponent<GameManagerScript>(); } }
	public static DispatcherScript Dispatcher { get { return GameObject.Find("Dispatcher").GetComponent<DispatcherScript>(); } }

	/// <summary>
	/// One level-0 wave of the given items, standing in for classic.txt.
	/// </summary>
	public static string Wave(string items) { return "Test,0,1\n" + items + "\n"; }

	/// <summary>
	/// A new scene on fresh saved stats; waves, when given, replace classic.txt.
	/// </summary>
	public static void Build(string waves = null, Action savedStats = null) {
		PlayerPrefs.DeleteAll();
		if (savedStats != null) savedStats();
		Application.dataPath = built;
		if (waves != null) {
			string data = Path.Combine(Path.GetTempPath(), "game-tests");
			Directory.CreateDirectory(Path.Combine(data, "Resources"));
			foreach (string file in Directory.GetFiles(Path.Combine(built, "Resources"))) {
				File.Copy(file, Path.Combine(data, "Resources", Path.GetFileName(file)), true);
			}
			File.WriteAllText(Path.Combine(data, "Resources", "classic.txt"), waves);
			Application.dataPath = data;
		}
		Host.Output = null;
		Scene.Build();
	}

	public static void Start(string waves = null, bool timed = false) {
		Build(waves);
		Scene.Tap(MenuX, timed ? TimedY : ClassicY);
	}

	/// <summary>
	/// Every node launches straight up at one speed, so cheese launched together stays together.
	/// </summary>
	public static void Steady() {
		foreach (DispatchNodeScript node in All<DispatchNodeScript>()) {
			node.velocityMinimum = node.velocityMaximum = 9.5f;
			node.dispatchAngleMinimum = node.dispatchAngleMaximum = 0;
		}
	}

	// Active objects only, so templates are left out.
	public static T[] All<T>() where T : Component { return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T)); }

	public static T First<T>() where T : Component {
		Until(() => All<T>().Length > 0);
		return All<T>()[0];
	}

	public static void Until(Func<bool> condition) {
		for (int i = 0; i < 3000 && !condition(); i++) Scene.Frames(1);
		Assert.True(condition());
	}

	/// <summary>
	/// Runs frames until the condition holds and returns how many it took.
	/// </summary>
	public static int FramesUntil(Func<bool> condition) {
		int frames = 0;
		for (; frames < 3000 && !condition(); frames++) Scene.Frames(1);
		return frames;
	}

	/// <summary>
	/// Swipes through where the object is on screen, from (dx, dy) pixels before it to as far after.
	/// </summary>
	public static void SwipeThrough(Component target, float dx = 40, float dy = 0) {
		Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
		float y = Screen.height - p.y;
		Scene.Swipe(p.x - dx, y - dy, p.x + dx, y + dy);
	}

	/// <summary>
	/// Waits for the cheese to reach the top of its flight, and swipes across it.
	/// </summary>
	public static void SliceAtTop(FodderScript cheese) {
		Until(() => cheese.rigidbody.velocity.y < 1);
		SwipeThrough(cheese);
	}

	public static bool Heard(string clip) { return Host.Lines.Any(l => l.StartsWith("Speaker: " + clip)); }

	public static bool Drawn(string texture) { return Host.Draws.Any(d => d.texture.name == texture); }

	public static float CameraDistance(string view) {
		return (Camera.main.transform.position - GameObject.Find(view).transform.position).magnitude;
	}

	/// <summary>
	/// The text drawn with a bitmap font at a height, read back from the glyphs' places in the font.
	/// </summary>
	public static string Text(string font, float y) {
		string glyphs = font == "FontSmall" ? "0123456789BEST:" : "0123456789";
		int width = font == "FontSmall" ? 12 : 24;
		return string.Concat(Host.Draws.Where(d => d.texture.name == font && d.screen.y == y).Select(d => glyphs[(int)d.sourceX / width]));
	}
}
