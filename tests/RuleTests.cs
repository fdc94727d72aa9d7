/*
 * Checks the rules the game jobs depend on, one group of related cases per test. These cover wave
 * parsing and level choice, touch input, date windows, strikes, combos and multipliers, and saved
 * totals. They also cover font and sprite-strip drawing and screen-size name mapping. Most tests
 * build the scene with Play and call the game or UI methods directly. Drawing tests use TestUI to
 * make a UIManagerScript with only the font or strip under test, and then read the draws it
 * records in Host.Draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using FodderType = DispatcherScript.FodderType;
using Horizontal = UIManagerScript.AlignmentHorizontal;
using Vertical = UIManagerScript.AlignmentVertical;

// The rules the jobs rest on, related cases together.
public class RuleTests {
	// A font description assigned as any asset, read through ToString as a TextAsset is.
	class Description : UnityEngine.Object {
		/// <summary>
		/// The XML font description, returned unchanged by ToString.
		/// </summary>
		private string xml;
		public Description(string xml) { this.xml = xml; }
		public override string ToString() { return xml; }
	}

	/// <summary>
	/// Builds a UIManagerScript with at most one font and one strip, and no size mappings. It runs
	/// one frame so the component can set itself up, then clears the draws from that frame so a
	/// test sees only its own calls.
	/// </summary>
	static UIManagerScript TestUI(BitmapFont font, SpriteStrip strip) {
		UIManagerScript ui = new GameObject("TestUI").AddComponent<UIManagerScript>();
		ui.bitmapFont = font == null ? new BitmapFont[0] : new[] { font };
		ui.spriteStrip = strip == null ? new SpriteStrip[0] : new[] { strip };
		ui.screenSizeMapping = new ScreenSizeMapping[0];
		Scene.Frames(1);
		Host.Draws.Clear();
		return ui;
	}

	[Fact]
	public void WaveFileLaunchesEveryItemCodeAndLevelChoiceSkipsAnEmptyLevelAndFollowsTheWeights() {
		// Level 0 launches every item and obstruction code once. Level 1, Empty, has probability
		// 0. Level 2 has two waves, First and Second, each with probability 1.
		Play.Start("All,0,1\nR|0|0,S|0|0,B|0|0,T|0|0,F|0|0,G|0|0,M|0|0,OSL|3|0,OSR|4|0,OST|5|0,OSB|6|0,OPL|3|0,OPR|4|0,OPT|5|0,OPB|6|0,X|0|100\n"
			+ "Empty,1,0\nB|1|0,X|0|100\nFirst,2,1\nR|1|0,X|0|100\nSecond,2,1\nS|1|0,X|0|100\n", timed: true);
		// Exactly one of each of the first seven fodder types and one of each obstruction type are
		// on screen together.
		Assert.Equal(Enum.GetValues<FodderType>().Take(7), Play.All<FodderScript>().Select(f => f.type).OrderBy(t => t));
		Assert.Equal(Enum.GetValues<ObstructionScript.ObstructionType>(), Play.All<ObstructionScript>().Select(o => o.type).OrderBy(t => t));

		var seen = new HashSet<FodderScript>(Play.All<FodderScript>());
		Play.Until(() => Play.Dispatcher.GetLevel() != 0);
		// Level 1 is expected to be skipped, so the level goes from 0 straight to 2.
		Assert.Equal(2, Play.Dispatcher.GetLevel());
		var launched = new HashSet<string>();
		// Only fodder not seen before counts as newly launched. Over 90 frames both level-2 waves
		// are expected to run, giving both SMALL and STANDARD.
		for (int i = 0; i < 90; i++) {
			Scene.Frames(1);
			foreach (FodderScript f in Play.All<FodderScript>()) {
				if (seen.Add(f)) launched.Add(f.name);
			}
		}
		Assert.Equal(new[] { "SMALL(Clone)", "STANDARD(Clone)" }, launched.OrderBy(n => n));
	}

	[Fact]
	public void OnTheIPhoneAnEndedTouchTapsAndEachMovingFingerSlicesAsItself() {
		Play.Build(Play.Wave("R|1|0,R|1|0,R|1|0,X|0|60000"));
		Play.Steady();
		// On the iPhone platform input comes from Host.Touches. A touch in its Ended phase over
		// Classic starts the round.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Touch touch = new Touch();
		touch.position = new Vector2(Play.MenuX, Screen.height - Play.ClassicY);
		touch.phase = TouchPhase.Ended;
		Host.Touches(touch);
		Scene.Frames(1);
		Assert.True(Play.Game.IsStateGame());

		FodderScript cheese = Play.First<FodderScript>();
		// Three cheeses share one spot, and the test waits until they are near the top of their
		// flight before swiping at them.
		Play.Until(() => cheese.rigidbody.velocity.y < 1);
		touch.position = Camera.main.WorldToScreenPoint(cheese.transform.position);
		touch.deltaPosition = new Vector2(10, 0);
		// The stationary touch does not slice. Finger 7 and finger 8 each slice for themselves,
		// and the test expects 3 points with no combo paid.
		foreach (var (finger, phase) in new[] { (7, TouchPhase.Stationary), (7, TouchPhase.Moved), (8, TouchPhase.Moved), (7, TouchPhase.Moved) }) {
			touch.fingerId = finger;
			touch.phase = phase;
			Host.Touches(touch);
			Scene.Frames(1);
		}
		Scene.Frames(10);
		Assert.Equal(3, Play.Game.GetLastScore());
		Assert.Equal(0, Play.Game.GetNumCombos());
	}

	[Fact]
	public void DateWindowsSetTheProbabilityFromTheConfiguredOne() {
		Play.Build();
		FodderScript cheese = GameObject.Find("Fodder").GetComponentsInChildren<FodderScript>()[0];
		DateTime now = DateTime.Now;
		// Dates use the MMddyyyy form, and the configured probability is 100. An activation date
		// still in the future, or a deactivation date of today, sets it to 0. A window that
		// includes today keeps 100. The unparsable "0101YYYY" keeps 100 as an activation date but
		// gives 0 as a deactivation date. The last case shows that 100 is restored from the
		// configured value and not from the previous result.
		foreach (var (activated, deactivated, probability) in new[] {
				("", "", 100), (now.AddDays(1).ToString("MMddyyyy"), "", 0), ("", now.ToString("MMddyyyy"), 0),
				(now.AddDays(-1).ToString("MMddyyyy"), now.AddDays(1).ToString("MMddyyyy"), 100),
				("0101YYYY", "", 100), ("", "0101YYYY", 0), ("", "", 100) }) {
			cheese.dateActivated = activated;
			cheese.dateDeactivated = deactivated;
			cheese.CheckActiveDate();
			Assert.Equal(probability, cheese.probability);
		}
	}

	[Fact]
	public void StrikesWaitBetweenThemselvesAndCombosPayTimesTheMultiplier() {
		Play.Start(Play.Wave("X|0|60000"));
		GameManagerScript game = Play.Game;
		// A second ground hit straight after a strike adds no strike.
		game.RegisterGroundHit(FodderType.STANDARD);
		game.RegisterGroundHit(FodderType.SMALL);
		Assert.Equal(1, game.GetStrikes());
		// Once 61 frames have passed, ground hits by the five special types still add no strike.
		Scene.Frames(61);
		foreach (FodderType special in new[] { FodderType.BOMB, FodderType.SLOWMO, FodderType.FRENZY, FodderType.BONUS, FodderType.MULTISLICE }) {
			game.RegisterGroundHit(special);
		}
		Assert.Equal(1, game.GetStrikes());
		game.RegisterSlice(FodderType.BONUS, DispatcherScript.FodderSubType.UNSPECIFIED, 0, new Vector3());
		// Each bonus slice takes one strike away, but the count stops at 0.
		game.RegisterSlice(FodderType.BONUS, DispatcherScript.FodderSubType.UNSPECIFIED, 0, new Vector3());
		Assert.Equal(0, game.GetStrikes());

		// A chunk slice doubles the multiplier. Four slices sharing id 1 then pay 4 × 2, and their
		// combo bonus of 10 is doubled too: 8 + 20 = 28.
		game.RegisterChunkSlice(new Vector3());
		for (int i = 0; i < 4; i++) game.RegisterSlice(FodderType.STANDARD, DispatcherScript.FodderSubType.UNSPECIFIED, 1, new Vector3(i, 0, 0));
		Scene.Frames(10);
		Assert.Equal(4 * 2 + 10 * 2, game.GetLastScore());

		// These three slices with id 2 add only 3 × 2, with no combo bonus, so the total is 34 and
		// the best combo stays 4.
		foreach (float x in new[] { 0f, 6f, 6.5f }) game.RegisterSlice(FodderType.STANDARD, DispatcherScript.FodderSubType.UNSPECIFIED, 2, new Vector3(x, 0, 0));
		Scene.Frames(10);
		Assert.Equal(28 + 3 * 2, game.GetLastScore());
		Assert.Equal(1, game.GetNumCombos());
		Assert.Equal(4, game.GetBestComboSize());

		// Eleven slices with one id pay 11 × 2 plus a combo bonus of 35 × 2. The best combo size
		// is recorded as 10, not 11.
		for (int i = 0; i < 11; i++) game.RegisterSlice(FodderType.STANDARD, DispatcherScript.FodderSubType.UNSPECIFIED, 3, new Vector3());
		Scene.Frames(10);
		Assert.Equal(34 + 11 * 2 + 35 * 2, game.GetLastScore());
		Assert.Equal(10, game.GetBestComboSize());
	}

	[Fact]
	public void SliceTotalsAreHeldJustUnderTheLowestLockedThreshold() {
		// Each case gives the achievements unlocked beforehand, the one the slice should unlock,
		// and the total expected to be saved.
		foreach (var (unlocked, next, saved) in new[] {
				(new[] { 1306232 }, "1306242", 100),
				(new[] { 1306232, 1306242, 1306252, 1306262 }, "", 1501) }) {
			Play.Build(Play.Wave("X|0|60000"), () => PlayerPrefs.SetInt("totalSlicedCheeses", 1500));
			foreach (int id in unlocked) OpenFeint.UnlockAchievement(id);
			Scene.Tap(Play.MenuX, Play.ClassicY);
			Play.Game.RegisterSlice(FodderType.STANDARD, DispatcherScript.FodderSubType.UNSPECIFIED, 0, new Vector3());
			// Pause and then quit end the round, and ending the round saves the totals.
			Scene.Tap(Play.PauseX, Play.PauseY);
			Scene.Tap(Play.MenuX, Play.QuitY);
			Assert.Equal(saved, PlayerPrefs.GetInt("totalSlicedCheeses"));
			Assert.Equal(unlocked.Length + (next == "" ? 0 : 1), Host.Lines.Count(l => l.EndsWith(" unlocked")));
			if (next != "") Assert.Contains("OpenFeint: achievement " + next + " unlocked", Host.Lines);
		}
	}

	[Fact]
	public void FontDescriptionsSharePlacesAndSpacesAndTextIsLaidOutWithKerningAndAlignment() {
		Play.Build();
		BitmapFont font = new BitmapFont();
		font.fontTexture = new Texture2D(40, 10);
		// A and B share one glyph at x 0, width 10. C is at x 10, width 20. Space and tab are 5
		// and 15 wide, and charSpacing is 3.
		font.fontDescription = new Description("<?xml version=\"1.0\"?>\n<font charSpacing=\"3\">\n<char chars=\"65,66\" x=\"0\" width=\"10\"/>\n"
			+ "<char chars=\"67\" x=\"10\" width=\"20\"/>\n<code type=\"space\" char=\"32\" width=\"5\"/>\n<code type=\"tab\" char=\"9\" width=\"15\"/>\n</font>\n");
		UIManagerScript ui = TestUI(font, null);
		ui.DrawText("AB C\tA", 0, 100, 50, Horizontal.CENTER, Vertical.BOTTOM);
		// Each advance is the glyph width plus 3: A at 58, then B at 58 + 13 = 71. The space adds
		// 5 + 3, so C lands at 71 + 13 + 8 = 92. The tab then adds 15 + 3, so the last A lands at
		// 92 + 23 + 18 = 133.
		Assert.Equal(new[] { 58f, 71, 92, 133 }, Host.Draws.Select(d => d.screen.x));
		Assert.Equal(new[] { 0f, 0, 10, 0 }, Host.Draws.Select(d => d.sourceX));
		Assert.Equal(new[] { 10f, 10, 20, 10 }, Host.Draws.Select(d => d.screen.width));
		// BOTTOM alignment places the 10-high glyphs ending at y 50, so their tops are at 40.
		Assert.All(Host.Draws, d => Assert.Equal(40, d.screen.y));
		Host.Draws.Clear();
		ui.DrawText("C", 0, 100, 50, Horizontal.RIGHT, Vertical.TOP);
		// RIGHT and TOP alignment put C's 20-wide glyph ending at x 100 and starting at y 50.
		Assert.Equal(new Rect(80, 50, 20, 10), Host.Draws.Single().screen);
		Host.Draws.Clear();
		ui.DrawText("AxC", 0, 0, 50, Horizontal.LEFT, Vertical.TOP);
		// The x has no glyph in the description and is not drawn, but it still adds the 3 of
		// spacing: C is at 0 + 13 + 3 = 16.
		Assert.Equal(new[] { 0f, 16 }, Host.Draws.Select(d => d.screen.x));

		// A chars list of 200 codes, 1 to 200, is parsed in full. A, code 65, falls inside it, so
		// it takes source x 0 and not the x 10 given for code 0.
		font.fontDescription = new Description("<?xml version=\"1.0\"?>\n<font charSpacing=\"0\">\n<char chars=\"" + string.Join(",", Enumerable.Range(1, 200))
			+ "\" x=\"0\" width=\"10\"/>\n<char chars=\"0\" x=\"10\" width=\"10\"/>\n<code type=\"space\" char=\"32\" width=\"5\"/>\n</font>\n");
		ui = TestUI(font, null);
		ui.DrawText("A", 0, 0, 0, Horizontal.LEFT, Vertical.TOP);
		Assert.Equal(0, Host.Draws.Single().sourceX);
	}

	[Fact]
	public void SpriteChaptersPlayForwardOrReversedAndClampOrLoop() {
		Play.Build();
		SpriteStrip strip = new SpriteStrip();
		strip.texture = new Texture2D(80, 10);
		// Eight frames across an 80-wide texture make each frame 10 wide, and each lasts 0.1 s.
		strip.numFrames = 8;
		strip.frameTime = 0.1f;
		strip.chapter = new SpriteStripChapter[3];
		strip.chapter[0] = new SpriteStripChapter();
		strip.chapter[0].startFrame = 2;
		strip.chapter[0].endFrame = 6;
		strip.chapter[1] = new SpriteStripChapter();
		strip.chapter[1].startFrame = 6;
		strip.chapter[1].endFrame = 2;
		strip.chapter[2] = new SpriteStripChapter();
		strip.chapter[2].startFrame = 3;
		strip.chapter[2].endFrame = 4;
		UIManagerScript ui = TestUI(null, strip);
		// Each case is chapter, time, loop, expected frame and expected finished flag. In chapter
		// 0 (frames 2 to 6), 0.25 s reaches frame 2 + 2 = 4. At 0.75 s it stops at 6 and reports
		// finished. With looping, 0.55 s is 5 frames into a 5-frame chapter, so it wraps to frame
		// 2. Chapter 1 plays 6 down to 2, so 0.15 s shows frame 5.
		foreach (var (chapter, time, loop, frame, finished) in new[] {
				(0, 0.25f, false, 4, false), (0, 0.45f, false, 6, false), (0, 0.75f, false, 6, true),
				(0, 0.55f, true, 2, false), (2, 0.35f, true, 4, false), (1, 0.15f, false, 5, false), (1, 0.9f, false, 2, true) }) {
			Host.Draws.Clear();
			Assert.Equal(finished, ui.DrawSprite(0, chapter, 100, 0, time, loop, Horizontal.RIGHT, Vertical.TOP));
			// The source x is the frame number times the 10-wide frame. RIGHT alignment at x 100
			// puts every frame at x 90.
			Assert.Equal(frame * 10, Host.Draws.Single().sourceX);
			Assert.Equal(90, Host.Draws.Single().screen.x);
		}
	}

	[Fact]
	public void ScreenSizeMappingPicksTheHvgaNameOnSmallScreensAndXgaOtherwise() {
		Play.Build();
		UIManagerScript ui = GameObject.Find("UIManager").GetComponent<UIManagerScript>();
		ScreenSizeMapping score = new ScreenSizeMapping();
		score.name = "Score";
		score.XGA = "FontScore";
		score.HVGA = "FontSmall";
		ScreenSizeMapping pause = new ScreenSizeMapping();
		pause.name = "Pause";
		pause.HVGA = "Strike";
		ui.screenSizeMapping = new[] { score, pause };
		// At a width of 480 the HVGA name is used: "Score" finds FontSmall at index 2 and "Pause"
		// finds Strike at index 1.
		Screen.width = 480;
		Assert.Equal(2, ui.GetFontIndex("Score"));
		Assert.Equal(1, ui.GetSpriteIndex("Pause"));
		Screen.width = 1024;
		// At 1024 the XGA name is used. The Pause mapping has no XGA name, so "Pause" is looked up
		// as its own name and gives index 0. Names with no mapping are looked up directly, and an
		// unknown name gives −1.
		Assert.Equal(0, ui.GetFontIndex("Score"));
		Assert.Equal(0, ui.GetSpriteIndex("Pause"));
		Assert.Equal(1, ui.GetFontIndex("FontScore2"));
		Assert.Equal(-1, ui.GetFontIndex("Missing"));
	}
}
