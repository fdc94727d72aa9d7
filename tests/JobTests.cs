/*
 * Plays the game's jobs from end to end in the example's scene. Each test builds the scene or
 * starts a round through Play, then runs frames, taps and swipes through Scene and Host. It then
 * checks game state, camera distance to named view markers, the HUD draws in Host.Draws, log lines
 * in Host.Lines, sounds heard and saved PlayerPrefs. The wave text given to Play.Start or
 * Play.Wave decides which items launch and when, so each test launches only the fodder its checks
 * need.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using FodderType = DispatcherScript.FodderType;
using GameState = GameManagerScript.GameState;

// One test a job of the game, played through the example's scene.
public class JobTests {
	[Fact]
	public void LaunchOpensOnTheMainMenu() {
		Play.Build();
		// A distance of 0 to a named camera marker is how these tests check that the camera has
		// reached that view.
		Assert.Equal(0, Play.CameraDistance("CameraMenu"));
		foreach (string button in new[] { "Classic", "Timed", "Options", "Help", "About" }) Assert.True(Play.Drawn(button));
		Assert.Equal(GameState.MENU, Play.Game.GetState());
	}

	[Fact]
	public void ClassicRoundGlidesToTheGameShowsTheHudAndLaunchesWaves() {
		Play.Start();
		Assert.False(Play.Drawn("Classic"));
		// Thirty frames give the camera time to finish its glide from the menu view to the game
		// view before the HUD is checked.
		Scene.Frames(30);
		Assert.Equal(0, Play.CameraDistance("CameraGame"));
		// The pause button is drawn at the left edge, at x 0.
		Assert.Contains(Host.Draws, d => d.texture.name == "Pause" && d.screen.x == 0);
		Assert.Equal("0", Play.Text("FontScore", 0));
		// The best score is drawn in the small font on the row at y 68, under the score row at y
		// 0.
		Assert.Equal("BEST:0", Play.Text("FontSmall", 68));
		// Three strike icons are drawn even though no strike has been taken yet.
		Assert.Equal(3, Host.Draws.Count(d => d.texture.name == "Strike"));
		Assert.NotEmpty(Play.All<FodderScript>());
		Assert.True(Play.Heard("launch"));
	}

	[Fact]
	public void SwipeAcrossACheeseScoresAndSplitsIt() {
		Play.Start();
		FodderScript cheese = Play.First<FodderScript>();
		Play.SliceAtTop(cheese);
		Assert.Equal(1, Play.Game.GetLastScore());
		// A destroyed Unity object compares as false, so this shows the sliced cheese was removed.
		Assert.False(cheese);
		Assert.Equal(2, Play.All<FodderChunkScript>().Length);
		Assert.True(Play.Heard("cut") || Play.Heard("fart"));
	}

	[Fact]
	public void ThirdStrikeEndsTheRoundAfterASecondAndATapReturnsToTheMenu() {
		// Four single cheeses launch 2500 apart, and the X entry ends the wave late enough that
		// nothing else launches during the test. Only the first is sliced, so the other three fall
		// and give the three strikes.
		Play.Start(Play.Wave("R|1|0,R|1|2500,R|1|5000,R|1|7500,X|0|60000"));
		Play.SliceAtTop(Play.First<FodderScript>());
		Play.Until(() => Play.Game.GetStrikes() == 1);
		Assert.True(Play.Heard("missed-cheese"));
		Scene.Frames(15);
		// After the first strike, the icon at x 904 is drawn from source x 200 instead of 0, which
		// marks it as taken.
		Assert.Contains(Host.Draws, d => d.texture.name == "Strike" && d.screen.x == 904 && d.sourceX == 200);
		Play.Until(() => Play.Game.GetStrikes() == 3);
		Assert.Equal(GameState.GAMEOVERTRANSITION, Play.Game.GetState());
		// The test expects the transition to game over to take about 30 frames, the one second in
		// the test's name.
		Assert.InRange(Play.FramesUntil(() => Play.Game.GetState() == GameState.GAMEOVER), 29, 31);
		Assert.True(Play.Heard("game-lose"));
		// The score line, the best score and the games total are written when the round ends, not
		// during play.
		Assert.Contains("OpenFeint: score 1 submitted to leaderboard highscore", Host.Lines);
		Assert.Equal(1, PlayerPrefs.GetInt("bestScore"));
		Assert.Equal(1, PlayerPrefs.GetInt("totalGames"));
		Scene.Frames(1);
		// On the game-over screen the score and best are drawn further down, at y 352 and y 384,
		// not on the HUD rows.
		Assert.Equal("1", Play.Text("FontScore", 352));
		Assert.Equal("BEST:1", Play.Text("FontSmall", 384));
		Assert.Contains("Fodder=1", GameObject.Find("Stats").GetComponent<GUIText>().text);
		// A tap anywhere near the middle of the game-over screen returns to the menu, and the
		// camera then needs 30 frames to glide back.
		Scene.Tap(512, 600);
		Scene.Frames(30);
		Assert.Equal(GameState.MENU, Play.Game.GetState());
		Assert.Equal(0, Play.CameraDistance("CameraMenu"));
		Assert.True(Play.Drawn("Classic"));
	}

	[Fact]
	public void TimedRoundCountsDownAtTheRightAndEndsAtOnceWhenTimeIsUp() {
		Play.Start(timed: true);
		Scene.Frames(15);
		Assert.Equal("59", Play.Text("FontScore", 68));
		Assert.Equal(1024, Host.Draws.Where(d => d.texture.name == "FontScore" && d.screen.y == 68).Max(d => d.screen.x + d.screen.width));
		Play.Until(() => Play.Game.GetState() != GameState.GAME);
		Assert.Equal(GameState.GAMEOVER, Play.Game.GetState());
		Assert.InRange(Play.Game.GetElapsedTime(), 59.9f, 60.1f);
	}

	[Fact]
	public void ThreeQuickSlicesByOneFingerPayAComboThatCleansUpItsEffect() {
		// Three cheeses launch at the same moment, so one swipe over the first also crosses the
		// other two.
		Play.Build(Play.Wave("R|1|0,R|1|0,R|1|0,X|0|60000"));
		// Build and Steady come first so that the round begins on the Classic tap itself.
		Play.Steady();
		Scene.Tap(Play.MenuX, Play.ClassicY);
		Play.SliceAtTop(Play.First<FodderScript>());
		// The combo is paid out a few frames after the slices, so the score is read only after 8
		// frames.
		Scene.Frames(8);
		// Each of the three cheeses pays 1 point, and the three-cheese combo adds 5, so the total
		// is 3 + 5 = 8.
		Assert.Equal(3 + 5, Play.Game.GetLastScore());
		Assert.Equal(3, Play.Game.GetBestComboSize());
		Assert.True(Play.Heard("combo"));
		Assert.Contains("OpenFeint: achievement 1318402 unlocked", Host.Lines);
		Assert.NotNull(GameObject.Find("ComboX3(Clone)"));
		// The ComboX3 effect removes itself within 32 more frames.
		Scene.Frames(32);
		Assert.Null(GameObject.Find("ComboX3(Clone)"));
	}

	[Fact]
	public void BombIsAStrikeInClassicAndCostsTenSecondsInTimedAndShakesTheCamera() {
		// The same bomb wave runs once in a classic round and once in a timed round.
		foreach (bool timed in new[] { false, true }) {
			Play.Start(Play.Wave("B|1|0,X|0|60000"), timed);
			Play.SliceAtTop(Play.First<FodderScript>());
			if (timed) {
				// In a timed round the bomb takes 10 seconds off the clock, so the shown remaining
				// time is 60 − elapsed − 10, cut to an integer.
				Assert.Equal(((int)(60 - Play.Game.GetElapsedTime() - 10)).ToString(), Play.Text("FontScore", 68));
			} else {
				Assert.Equal(1, Play.Game.GetStrikes());
			}
			// The camera's largest offset from its game view over 15 frames measures the shake,
			// because a single frame might catch it passing through 0.
			float shake = 0;
			for (int i = 0; i < 15; i++) {
				Scene.Frames(1);
				shake = Math.Max(shake, Play.CameraDistance("CameraGame"));
			}
			Assert.True(shake > 0.05f);
		}
	}

	[Fact]
	public void SlowMotionRunsForTenRealSecondsWithSwayAndOverlay() {
		Play.Start(Play.Wave("T|1|0,X|0|60000"));
		Play.SliceAtTop(Play.First<FodderScript>());
		// Slicing a slow-motion item sets Time.timeScale to 0.66 at once.
		Assert.Equal(0.66f, Time.timeScale);
		Assert.Contains(Host.Describe(), l => l.StartsWith("object SlowMo "));
		Scene.Frames(30);
		Assert.True(Play.CameraDistance("CameraGame") > 0.05f);
		// The test expects timeScale to return to 1 after 260 to 300 more frames, on top of the 30
		// already run, because the ten seconds are counted in real time and not scaled time.
		Assert.InRange(Play.FramesUntil(() => Time.timeScale == 1), 260, 300);
		Assert.DoesNotContain(Host.Describe(), l => l.StartsWith("object SlowMo "));
	}

	[Fact]
	public void FrenzyJumpsToTheZeroProbabilityWaveAndGroundHitsAddNoStrike() {
		// Each wave begins with a header of name, level and probability. Slicing the frenzy item
		// in level 0 should jump to the Frenzy wave, which has probability 0, and set the level to
		// 1.
		Play.Start("Start,0,1\nF|1|0,X|0|60000\nFrenzy,1,0\nR|0|0,R|2|0,X|0|60000\n");
		Play.SliceAtTop(Play.First<FodderScript>());
		Assert.Equal(1, Play.Dispatcher.GetLevel());
		Assert.True(Play.Heard("frenzy"));
		Scene.Frames(20);
		// During frenzy every strike icon is drawn at x 1024 or more, past the screen's right
		// edge.
		Assert.All(Host.Draws.Where(d => d.texture.name == "Strike"), d => Assert.True(d.screen.x >= 1024));
		Play.Until(() => Play.All<FodderScript>().Length == 0);
		// The two frenzy cheeses fall and hit the ground, and the strike count stays 0.
		Assert.Equal(0, Play.Game.GetStrikes());

		// This time the only later wave, Last, has probability 1 and level 2, and the test expects
		// the frenzy slice to move the level to 2.
		Play.Start("Start,0,1\nF|1|0,X|0|60000\nLast,2,1\nR|0|0,X|0|60000\n");
		Play.SliceAtTop(Play.First<FodderScript>());
		Scene.Frames(1);
		Assert.Equal(2, Play.Dispatcher.GetLevel());
	}

	[Fact]
	public void BonusRemovesAStrikeInClassicAndAddsTenSecondsInTimed() {
		Play.Start(Play.Wave("G|1|0,X|0|60000"));
		// With no strike to take back, the G entry launches as a STANDARD item and not as a BONUS.
		Assert.Equal(FodderType.STANDARD, Play.First<FodderScript>().type);

		// The R cheese falls first and gives a strike. The G entry 2500 later then launches as a
		// BONUS, found by polling for it.
		Play.Start(Play.Wave("R|1|0,G|1|2500,X|0|60000"));
		Play.Until(() => Play.Game.GetStrikes() == 1);
		FodderScript bonus = null;
		Play.Until(() => (bonus = Play.All<FodderScript>().FirstOrDefault(f => f.type == FodderType.BONUS)) != null);
		Play.SliceAtTop(bonus);
		Assert.Equal(0, Play.Game.GetStrikes());

		Play.Start(Play.Wave("G|1|0,X|0|60000"), true);
		Play.SliceAtTop(Play.First<FodderScript>());
		// In a timed round the bonus adds 10 seconds, so the clock shows 60 − elapsed + 10.
		Assert.Equal(((int)(60 - Play.Game.GetElapsedTime() + 10)).ToString(), Play.Text("FontScore", 68));
	}

	[Fact]
	public void SlicingMultisliceChunksDoublesTheMultiplierForTenSeconds() {
		Play.Start(Play.Wave("M|1|0,R|1|2500,X|0|60000"));
		Play.SliceAtTop(Play.First<FodderScript>());
		FodderChunkScript[] chunks = Play.All<FodderChunkScript>();
		// Sixteen frames let the chunks move apart before each one is swiped on its own.
		Scene.Frames(16);
		// The first chunk slice turns on the x2 multiplier: the X2 effect, its particles and the
		// second score font.
		Play.SwipeThrough(chunks[0], 0, 40);
		Assert.NotNull(GameObject.Find("X2(Clone)"));
		Assert.True(GameObject.Find("ScoreMultiplierX2Particles").GetComponent<ParticleEmitter>().emit);
		Assert.True(Play.Drawn("FontScore2"));
		// The second chunk slice raises the multiplier to x4 and moves the particle emission from
		// the x2 emitter to the x4 emitter.
		Play.SwipeThrough(chunks[1], 0, 40);
		Assert.NotNull(GameObject.Find("X4(Clone)"));
		Assert.False(GameObject.Find("ScoreMultiplierX2Particles").GetComponent<ParticleEmitter>().emit);
		Assert.True(GameObject.Find("ScoreMultiplierX4Particles").GetComponent<ParticleEmitter>().emit);
		Play.SliceAtTop(Play.First<FodderScript>());
		// The multislice item paid 1 point, and the next cheese pays 1 × 4 under the x4
		// multiplier, so the total is 5.
		Assert.Equal(1 + 4, Play.Game.GetLastScore());

		// FontScore2 blinks. The test waits for a frame where it is hidden, sees the score "5" in
		// the main font, and expects it back within 1 to 6 frames.
		Play.Until(() => !Play.Drawn("FontScore2"));
		Assert.Equal("5", Play.Text("FontScore", 0));
		Assert.InRange(Play.FramesUntil(() => Play.Drawn("FontScore2")), 1, 6);
		// Once the multiplier particles stop emitting, the doubled score font stays hidden.
		Play.Until(() => !GameObject.Find("ScoreMultiplierParticles").GetComponent<ParticleEmitter>().emit);
		Scene.Frames(10);
		Assert.False(Play.Drawn("FontScore2"));
	}

	[Fact]
	public void ObstructionsCrossAndTurnBackHoldWhilePausedAndStrikeWhenSliced() {
		// OSL launches a left standard obstruction with 3 as its second field, and OPB launches a
		// bottom peekaboo with 6, both at time 0.
		Play.Start(Play.Wave("OSL|3|0,OPB|6|0,X|0|60000"));
		Transform left = Play.All<ObstructionScript>().Single(o => o.type == ObstructionScript.ObstructionType.STANDARDLEFT).transform;
		Transform peekaboo = Play.All<ObstructionScript>().Single(o => o.type == ObstructionScript.ObstructionType.PEEKABOOBOTTOM).transform;
		// The left obstruction starts tilted 10 degrees about z, compared through the quaternion's
		// z component to 4 places.
		Assert.Equal(Quaternion.Euler(0, 0, 10).z, left.rotation.z, 4);
		Scene.Frames(30);
		Assert.InRange(left.position.x, -7.2f, -6.8f);
		Assert.InRange(peekaboo.position.y, -0.2f, 0.2f);

		// While the round is paused the obstruction must not move at all, so positions are
		// compared exactly.
		Scene.Tap(Play.PauseX, Play.PauseY);
		Vector3 held = left.position;
		Scene.Frames(30);
		Assert.Equal(held, left.position);
		Scene.Tap(Play.MenuX, Play.ResumeY);
		Scene.Frames(60);
		// The peekaboo rises to about y 5.8 and then turns back, so 30 frames later it is near y
		// 2.8.
		Assert.InRange(peekaboo.position.y, 5.5f, 6.1f);
		Scene.Frames(30);
		Assert.InRange(peekaboo.position.y, 2.5f, 3.1f);

		// Slicing an obstruction gives a strike and shakes the camera.
		Play.SwipeThrough(left);
		Assert.Equal(1, Play.Game.GetStrikes());
		Scene.Frames(2);
		Assert.True(Play.CameraDistance("CameraGame") > 0);
		// Both obstructions leave the scene and are destroyed after this.
		Play.Until(() => !left && !peekaboo);
	}

	[Fact]
	public void TerminatorsMoveUpTheLevelsAndOnlyTemplatesInLevelAndDateAreLaunched() {
		// Two levels, A (level 0) and B (level 1), each launch three R items and then a terminator
		// at 300.
		Play.Build("A,0,1\nR|1|0,R|0|100,R|2|200,X|0|300\nB,1,1\nR|1|0,R|0|100,R|2|200,X|0|300\n");
		// Each clone keeps its template's object name, so the names show which template the
		// dispatcher picked.
		FodderScript[] templates = GameObject.Find("Fodder").GetComponentsInChildren<FodderScript>();
		// Template 1 is changed to STANDARD but tied to level 1. Template 6 is changed to STANDARD
		// with a deactivation date already past, so its probability should drop to 0.
		templates[1].type = FodderType.STANDARD;
		templates[1].level = 1;
		templates[6].type = FodderType.STANDARD;
		templates[6].dateDeactivated = "01012000";
		Scene.Tap(Play.MenuX, Play.ClassicY);
		Scene.Frames(2);
		Assert.Equal(0, Play.Dispatcher.GetLevel());
		// At level 0 only templates named STANDARD are launched, because template 1 belongs to
		// level 1.
		Assert.All(Play.All<FodderScript>(), f => Assert.Equal("STANDARD(Clone)", f.name));
		Play.Until(() => Play.Dispatcher.GetLevel() == 1);
		// For 60 frames the level stays 1, and the template with a past deactivation date is never
		// launched.
		for (int i = 0; i < 60; i++) {
			Scene.Frames(1);
			Assert.Equal(1, Play.Dispatcher.GetLevel());
			Assert.DoesNotContain(Play.All<FodderScript>(), f => f.name == "MULTISLICE(Clone)");
		}
		Assert.Contains(Play.All<FodderScript>(), f => f.name == "SMALL(Clone)");

		// Last is the final level and has probability 0. The test expects the level 0 terminator
		// to move to it anyway, launching its S item.
		Play.Start("A,0,1\nR|1|0,X|0|100\nLast,1,0\nS|1|0,X|0|100\n");
		Play.Until(() => Play.All<FodderScript>().Count(f => f.name == "SMALL(Clone)") == 2);
		Assert.Equal(1, Play.Dispatcher.GetLevel());
	}

	[Fact]
	public void PauseSleepsEveryBodyResumeGivesBackTheirVelocitiesAndQuitEndsTheRound() {
		Play.Start(Play.Wave("R|0|0,R|2|0,X|0|60000"));
		Scene.Frames(10);
		Rigidbody[] bodies = Play.All<Rigidbody>();
		// Host.Pointer takes y measured from the bottom of the screen, while Scene.Tap takes it
		// from the top. The pointer is pressed here and released two frames later.
		Host.Pointer(Play.PauseX, Screen.height - Play.PauseY, true);
		Scene.Frames(1);
		// The expected velocities are those read while the pointer is held, less one frame of
		// gravity on y. The test expects resume to hand back exactly these values.
		Vector3[] velocities = bodies.Select(b => b.velocity - new Vector3(0, 9.81f * Scene.FrameTime, 0)).ToArray();
		Host.Pointer(Play.PauseX, Screen.height - Play.PauseY, false);
		Scene.Frames(1);
		Assert.Equal(GameState.PAUSED, Play.Game.GetState());
		Assert.All(bodies, b => Assert.True(b.IsSleeping()));
		Assert.True(Play.Drawn("Resume") && Play.Drawn("Quit"));
		Scene.Tap(Play.MenuX, Play.ResumeY);
		// Scene.Tap on Resume returns the state to GAME.
		Assert.Equal(GameState.GAME, Play.Game.GetState());
		for (int i = 0; i < bodies.Length; i++) {
			Assert.False(bodies[i].IsSleeping());
			Assert.True((bodies[i].velocity - velocities[i]).magnitude < 0.001f);
		}

		// Quitting from pause goes straight to the menu, and the score of 0 is still submitted.
		Scene.Tap(Play.PauseX, Play.PauseY);
		Scene.Tap(Play.MenuX, Play.QuitY);
		Assert.Equal(GameState.MENU, Play.Game.GetState());
		Assert.Contains("OpenFeint: score 0 submitted to leaderboard highscore", Host.Lines);
		Assert.True(Play.Drawn("Classic"));
	}

	[Fact]
	public void AchievementsUnlockOnceAtTheirThresholdsWithTotalsHeldUnderALockedOne() {
		// Totals of 1500 slices and 80 games are saved before the scene is built, so the round
		// starts from them.
		Play.Build(Play.Wave("R|1|0,R|1|2500,R|1|5000,R|1|7500,X|0|60000"), () => {
			PlayerPrefs.SetInt("totalSlicedCheeses", 1500);
			PlayerPrefs.SetInt("totalGames", 80);
		});
		// Four achievements are unlocked in advance, and each call writes its own unlock line.
		foreach (int unlocked in new[] { 1306232, 1306242, 1318342, 1318352 }) OpenFeint.UnlockAchievement(unlocked);
		Scene.Tap(Play.MenuX, Play.ClassicY);
		Play.SliceAtTop(Play.First<FodderScript>());
		Play.Until(() => Play.Game.GetState() == GameState.GAMEOVER);
		// Exactly one new slice achievement and one new games achievement unlock: six unlock lines
		// in all, four of them from the calls above, with one unlock sound for each new one.
		Assert.Single(Host.Lines, "OpenFeint: achievement 1306252 unlocked");
		Assert.Single(Host.Lines, "OpenFeint: achievement 1318362 unlocked");
		Assert.Equal(4 + 2, Host.Lines.Count(l => l.EndsWith(" unlocked")));
		Assert.Equal(2, Host.Lines.Count(l => l.StartsWith("Speaker: unlock")));
		// Saved totals are held under the threshold of the lowest locked achievement: 500 slices
		// and 50 games, not the seeded figures plus this round.
		Assert.Equal(500, PlayerPrefs.GetInt("totalSlicedCheeses"));
		Assert.Equal(50, PlayerPrefs.GetInt("totalGames"));
	}

	[Fact]
	public void OptionsHelpAndAboutMoveTheCameraToTheirViewsAndBackReturns() {
		Play.Build();
		// Each menu view is opened and closed in turn, with 30 frames for each glide.
		foreach (var (y, view) in new[] { (Play.OptionsY, "CameraOptions"), (Play.HelpY, "CameraHelp"), (Play.AboutY, "CameraAbout") }) {
			Scene.Tap(Play.MenuX, y);
			Scene.Frames(30);
			Assert.Equal(0, Play.CameraDistance(view));
			Assert.False(Play.Drawn("Classic"));
			Scene.Tap(Play.MenuX, Play.BackY);
			Scene.Frames(30);
			Assert.Equal(0, Play.CameraDistance("CameraMenu"));
			Assert.True(Play.Drawn("Classic"));
		}
	}

	[Fact]
	public void CameraGlidesWithASineEaseAndSwapsTheGeometryOnArrival() {
		Play.Build();
		Scene.Tap(Play.MenuX, Play.OptionsY);
		Scene.Frames(14);
		// After 14 frames the camera's x is expected to be 20·sin(π/4), about 14.142, along the
		// sine-eased path toward the options view.
		Assert.Equal(20 * Math.Sin(Math.PI / 4), Camera.main.transform.position.x, 3);

		Play.Build();
		MeshRenderer menu = GameObject.Find("MenuGeometry").GetComponent<MeshRenderer>();
		MeshRenderer game = GameObject.Find("GameGeometry").GetComponent<MeshRenderer>();
		Assert.True(menu.enabled && !game.enabled);
		Scene.Tap(Play.MenuX, Play.ClassicY);
		// The menu and game geometry stay as they are for 25 frames and have swapped by frame 30,
		// when the camera arrives.
		Scene.Frames(25);
		Assert.True(menu.enabled && !game.enabled);
		Scene.Frames(5);
		Assert.True(!menu.enabled && game.enabled);
		Scene.Tap(Play.PauseX, Play.PauseY);
		Scene.Tap(Play.MenuX, Play.QuitY);
		// Quitting puts the menu geometry back at once, without waiting for a glide.
		Assert.True(menu.enabled && !game.enabled);
	}

	[Fact]
	public void HudDrawsTextWithKerningAndAlignmentAndStripFramesInPlace() {
		Play.Start();
		Scene.Frames(15);
		Func<string, float, Rect[]> places = (texture, y) => Host.Draws.Where(d => d.texture.name == texture && d.screen.y == y).Select(d => d.screen).ToArray();
		// The score "0" is drawn at x 64, just right of the 64-wide pause button, as a 24×32
		// glyph.
		Assert.Equal(new[] { new Rect(64, 0, 24, 32) }, places("FontScore", 0));
		// The glyphs of "BEST:0" advance 13 each, except the last gap, which is 14, so each
		// advance depends on the glyph pair.
		Assert.Equal(new[] { 0f, 13, 26, 39, 52, 66 }, places("FontSmall", 68).Select(r => r.x));
		// The three 40-wide strike icons end flush with the right edge: 904 + 3 × 40 = 1024.
		Assert.Equal(new[] { new Rect(904, 0, 40, 40), new Rect(944, 0, 40, 40), new Rect(984, 0, 40, 40) }, places("Strike", 0));
		Assert.All(Host.Draws.Where(d => d.texture.name == "Strike"), d => Assert.Equal(0, d.sourceX));
		Assert.Contains(Host.Draws, d => d.texture.name == "Pause" && d.screen.Equals(new Rect(0, 0, 64, 64)) && d.sourceX == 0);
	}

	[Fact]
	public void PolygonTextBuildsAQuadPerCharacterWithUvsAndAlignment() {
		Play.Build();
		UIManagerScript ui = GameObject.Find("UIManager").GetComponent<UIManagerScript>();
		Transform label = new GameObject("Label").transform;
		// "1 0" has three characters, the space included, so the mesh gets three quads of four
		// vertices each.
		ui.CreatePolygonText(label, "1 0", ui.GetFontIndex("FontScore"), 1f, UIManagerScript.AlignmentHorizontal.CENTER, UIManagerScript.AlignmentVertical.TOP);
		Mesh mesh = label.GetComponent<MeshFilter>().mesh;
		Assert.NotNull(label.GetComponent<MeshRenderer>());
		Assert.Equal(12, mesh.vertices.Length);
		// The first quad uses the two triangles 0,2,3 and 0,3,1. The space's six indices are all
		// 4, so its quad covers no area.
		Assert.Equal(new[] { 0, 2, 3, 0, 3, 1 }, mesh.triangles.Take(6));
		Assert.All(mesh.triangles.Skip(6).Take(6), t => Assert.Equal(4, t));
		// The "1" glyph's u runs from 24/240 to 48/240 in the font texture.
		Assert.Equal(24f / 240, mesh.uv[0].x, 4);
		Assert.Equal(48f / 240, mesh.uv[1].x, 4);
		// TOP alignment puts the text's top at y 0 and its bottom at y −1 for a scale of 1. CENTER
		// alignment makes the left and right edges mirror each other.
		Assert.Equal(-1f, mesh.vertices[0].y, 4);
		Assert.Equal(0f, mesh.vertices[2].y, 4);
		float left = mesh.vertices.Min(v => v.x), right = mesh.vertices.Max(v => v.x);
		Assert.Equal(-right, left, 4);
	}

	[Fact]
	public void SoundGroupsPlayAClipOfTheGroupNeverTheSameTwiceRunningOnAOneShotObject() {
		Play.Build();
		SoundPlayerScript sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayerScript>();
		// Twenty CUT requests, then two GAME_LOSE requests. The clip name is the second word of
		// each speaker line and the pitch is the fourth.
		for (int i = 0; i < 20; i++) sound.PlaySoundClip(SoundPlayerScript.SoundType.CUT);
		sound.PlaySoundClip(SoundPlayerScript.SoundType.GAME_LOSE);
		sound.PlaySoundClip(SoundPlayerScript.SoundType.GAME_LOSE);
		string[] played = Host.Lines.Where(l => l.StartsWith("Speaker: ")).Select(l => l.Split(' ')[1]).ToArray();
		Assert.All(played.Take(20), clip => Assert.Matches("^cut[123]$", clip));
		// A CUT clip never repeats the clip just played, while the GAME_LOSE group plays
		// game-lose1 both times.
		for (int i = 1; i < 20; i++) Assert.NotEqual(played[i - 1], played[i]);
		Assert.Equal(new[] { "game-lose1", "game-lose1" }, played.Skip(20));
		float[] pitches = Host.Lines.Where(l => l.StartsWith("Speaker: ")).Select(l => float.Parse(l.Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		// Pitch varies between plays, within 0.9 to 1.1.
		Assert.All(pitches, p => Assert.InRange(p, 0.9f, 1.1f));
		Assert.True(pitches.Distinct().Count() > 1);
		Assert.NotNull(GameObject.Find("One shot audio"));
		// The one-shot audio object is gone after 17 frames.
		Scene.Frames(17);
		Assert.Null(GameObject.Find("One shot audio"));
	}

	[Fact]
	public void SoundThemesFindEventsThroughTheirBaseThemesAndCustomEffectsRegisterOnce() {
		Play.Build();
		// The object stays inactive while its theme is filled in, and turning it on afterwards
		// lets the theme register with its name, base theme and events already set.
		SoundTheme Theme(string name, string baseTheme, string eventName) {
			GameObject go = new GameObject(name);
			go.active = false;
			SoundTheme theme = go.AddComponent<SoundTheme>();
			theme.baseTheme = baseTheme;
			SoundThemeEvent themeEvent = new SoundThemeEvent();
			themeEvent.name = eventName;
			theme.events = new[] { themeEvent };
			go.active = true;
			return theme;
		}
		SoundTheme root = Theme("Root", "", "hit");
		SoundTheme forest = Theme("Forest", "Root", "step");
		Assert.Same(forest, SoundThemeManager.GetTheme("Forest"));
		Assert.Same(forest.events[0], forest.GetEvent("step"));
		// An event the theme lacks is looked up in its base theme. The lookup only goes toward the
		// base: Root cannot see Forest's events, and an unknown event gives null.
		Assert.Same(root.events[0], forest.GetEvent("hit"));
		Assert.Null(forest.GetEvent("splash"));
		Assert.Null(root.GetEvent("step"));

		// Adding the component is enough to register the custom effect and to give it an
		// AudioSource.
		SoundThemeCustomEffect effect = new GameObject("Reverb").AddComponent<SoundThemeCustomEffect>();
		Assert.True(effect.alreadyRegistered);
		Assert.NotNull(effect.GetComponent<AudioSource>());
	}

	[Fact]
	public void StringsGiveEachKeysLineOfStringsTxt() {
		Play.Build();
		string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.dataPath, "Resources", "Strings.txt"));
		foreach (string key in Enum.GetNames(typeof(LocaleConstantKeys))) {
			// Each key's string is the line of Strings.txt whose index is the key's enum value.
			Assert.Equal(lines[(int)Enum.Parse(typeof(LocaleConstantKeys), key)], LocaleManager.Instance.GetString(key));
		}
		// Strings can also be looked up by a key name given as a plain string.
		Assert.Equal("BEST: ", LocaleManager.Instance.GetString("IDS_BEST_SCORE"));
		Assert.Equal("highscore", LocaleManager.Instance.GetString("LEADERBOARD_HIGHSCORE"));
	}

	[Fact]
	public void StatsShowTheRoundsFigures() {
		Play.Start(Play.Wave("R|1|0,T|1|1500,X|0|60000"));
		Play.SliceAtTop(Play.First<FodderScript>());
		GUIText stats = GameObject.Find("Stats").GetComponent<GUIText>();
		// The stats line lists level, time, combos, best combo, fodder sliced and slow-motion
		// count. Slicing the slow-motion item raises SlowMo to 1 and leaves Fodder at 1.
		Assert.Equal("Level=0 Time=1 Combos=0 BestCombo=0 Fodder=1 SlowMo=0", stats.text);
		Play.SliceAtTop(Play.First<FodderScript>());
		Assert.EndsWith("Fodder=1 SlowMo=1", stats.text);
		Assert.StartsWith("Level=0 Time=2 ", stats.text);
	}

	[Fact]
	public void FpsShowsFramesPerSecondOrDisablesItselfWithoutAGuiText() {
		Play.Build();
		GameObject lone = new GameObject("LoneFPS");
		FPSScript alone = lone.AddComponent<FPSScript>();
		// Time.timeScale is halved, yet the test expects the counter to read 30.00 frames per
		// second, so it counts in real time.
		Time.timeScale = 0.5f;
		Scene.Frames(31);
		Assert.Equal("30.00", GameObject.Find("FPS").GetComponent<GUIText>().text);
		// An FPS script on an object with no GUIText logs this message and disables itself.
		Assert.Contains("FramesPerSecond needs a GUIText component!", Host.Lines);
		Assert.False(alone.enabled);
	}

	[Fact]
	public void SliceEffectsGoWhenTheirParticlesAreDoneAndTheirGroupAfterThem() {
		Play.Start();
		Play.SliceAtTop(Play.First<FodderScript>());
		GameObject effect = GameObject.Find("STANDARDSlice(Clone)");
		Assert.Equal(1, effect.transform.childCount);
		// The slice effect first loses its one particle child, and the effect object itself is
		// removed on the next frame.
		Play.Until(() => effect.transform.childCount == 0);
		Assert.True(effect);
		Scene.Frames(1);
		Assert.False(effect);
	}
}
