/*
 * Runs the rules and heads-up display for a timed or strike-based slicing game. Other scripts
 * report slices, ground hits and obstruction hits through the Register methods, and these change
 * the score, strikes, remaining time, combos, slow motion, frenzy and the score multiplier. Each
 * frame, Update advances the timers and the game-over countdown, and OnGUI draws the score, best
 * score, strikes or clock. The usual flow is MENU, then StartGame to GAME, which can switch with
 * PAUSED, then FailGame through GAMEOVERTRANSITION to GAMEOVER. Best score, slice and game totals
 * are stored in PlayerPrefs, and achievements unlock when those totals reach set values.
 */
using UnityEngine;

public class GameManagerScript : MonoBehaviour
{
    /// <summary>
    /// Each value is an index into achievementID and achievementUnlocked, so the order of entries
    /// must match the SetAchievementID calls in Start.
    /// </summary>
    private enum AchievementType {
        ACHIEVEMENT_SLICE50 = 0,
        ACHIEVEMENT_SLICE100,
        ACHIEVEMENT_SLICE500,
        ACHIEVEMENT_SLICE1000,
        ACHIEVEMENT_SLICE2000,
        ACHIEVEMENT_PLAY10GAMES,
        ACHIEVEMENT_PLAY25GAMES,
        ACHIEVEMENT_PLAY50GAMES,
        ACHIEVEMENT_PLAY100GAMES,
        ACHIEVEMENT_X3COMBO,
        ACHIEVEMENT_X4COMBO,
        ACHIEVEMENT_X5COMBO,
        /// <summary>
        /// Not an achievement but the entry count, used to size both achievement arrays and bound
        /// every achievement loop.
        /// </summary>
        ACHIEVEMENT_MAX
    };
    
    /// <summary>
    /// gameState holds one of these. The slice handlers only act in GAME, and OnGUI draws the HUD
    /// in every state once it has slid in.
    /// </summary>
    public enum GameState
    {
        MENU,
        GAME,
        PAUSED,
        GAMEOVERTRANSITION,
        GAMEOVER
    };
    
    public enum GameType
    {
        STANDARD,
        TIMED
    };
    
    /// <summary>
    /// Per-icon animation state for the strike HUD. OnGUI moves each icon from NOSTRIKE through
    /// ADDINGSTRIKE to STRIKE, and back through REMOVINGSTRIKE when a bonus takes a strike away.
    /// </summary>
    private enum StrikeState
    {
        NOSTRIKE,
        ADDINGSTRIKE,
        REMOVINGSTRIKE,
        STRIKE
    };
    
    /// <summary>
    /// Chooses the length of the game-over transition in FailGame. FINAL is sent by UpdateUI when
    /// that countdown runs out.
    /// </summary>
    public enum FailGameType
    {
        MAXSTRIKES,
        TIMEUP,
        HITBOMB,
        HITOBSTRUCTION,
        FINAL
    };

    // The editor-connected variables
    public Transform                 effectComboX3;
    public Transform                 effectComboX4;
    public Transform                 effectComboX5;
    public Transform                 effectComboX6;
    public Transform                 effectComboX7;
    public Transform                 effectComboX8;
    public Transform                 effectComboX9;
    public Transform                 effectBonus;
    public Transform                 effectX2;
    public Transform                 effectX4;
    /// <summary>
    /// This indicator and its X2 and X4 variants stay emitting while a multiplier is active, unlike
    /// effectX2 and effectX4, which are spawned once at the slice position.
    /// </summary>
    public Transform                effectScoreMultiplier;
    public Transform                effectScoreMultiplierX2;
    public Transform                effectScoreMultiplierX4;

    public AudioClip                uiGenericShortClip;
    
    public Transform                slowMoObject;

    /// <summary>
    /// Sizes strikeState and strikeTime in Start, so a change after Start would put strikes past
    /// the end of those arrays.
    /// </summary>
    public int                      maximumStrikes = 3;
    public float                    initialTime = 60.0f;
    /// <summary>
    /// Seconds taken off the clock in TIMED mode when a bomb is sliced.
    /// </summary>
    public float                    bombTimePenalty = 10.0f;
    public float                    scoreMultiplierDuration = 10.0f;
	/// <summary>
	/// Real seconds after a strike during which further strikes are ignored.
	/// </summary>
	public float					strikeWaitDuration = 2.0f;
    public float                    slowMoDuration = 10.0f;
    /// <summary>
    /// Time.timeScale while slow motion is active. The timers divide by it to count real seconds.
    /// </summary>
    public float                    slowMoTimeScale = 0.66f;
    public float                    frenzyDuration = 7.0f;

    // Settings variables
    private int                     comboCount = 3;
    /// <summary>
    /// comboCount (3) is how many chains can be tracked at once, and comboMax (10) is how many
    /// slice positions each chain stores.
    /// </summary>
    private int                     comboMax = 10;
    /// <summary>
    /// A slice joins a chain only if both its x and its y lie within this distance of the chain's
    /// last slice.
    /// </summary>
    private float                   comboDefaultProximity = 5.0f;
    /// <summary>
    /// A chain closes this many scaled seconds after its first slice. The lifetime is set only when
    /// the chain starts, not on each added slice.
    /// </summary>
    private float                   comboDefaultLifetime = 0.25f;

    /// <summary>
    /// Seconds for the score and strike HUD to slide fully in or out. The ratios below step by
    /// deltaTime divided by these.
    /// </summary>
    private float                   scoreOffsetDuration = 0.5f;
    private float                   strikeOffsetDuration = 0.5f;

    /// <summary>
    /// Length of the game-over transition for each failure type.
    /// </summary>
    private float                   gameOverMaxStrikesDuration = 1.0f;
    private float                   gameOverHitBombDuration = 2.0f;
    private float                   gameOverHitObstructionDuration = 2.0f;

    // Internal variables
    private GameObject              appManager;
    private AppManagerScript        appManagerScript;
    private GameObject              uiManager;
    private UIManagerScript         uiManagerScript;
    private GameObject              cameraMain;
    private CameraScript            cameraMainScript;
    private GameState               gameState;

    private GameType                gameType;
    private int                     strikes;
    /// <summary>
    /// Counts real seconds down to exactly 0. Strike only accepts a new strike when it equals 0.
    /// </summary>
    private float                   strikeWaitTimer;
    /// <summary>
    /// Remaining seconds in TIMED mode. In STANDARD mode it is set but never counted down.
    /// </summary>
    private float                   gameTime;
    private int                     score;
    private int                     bestScore;
    /// <summary>
    /// Built once in StartGame, so a best score beaten during play only shows from the next game
    /// on.
    /// </summary>
    private string                  bestScoreText;
    private int                     totalSlicedCheeses;
    private int                     totalGames;

    private GameObject              dispatcher;
    private DispatcherScript        dispatcherScript;

    /// <summary>
    /// Parallel per-slot combo arrays, each indexed by slot 0 to comboCount-1.
    /// </summary>
    private float[]                 comboLifetime = null;
    /// <summary>
    /// -1 marks a free slot. Any other value is the finger whose slices the slot is chaining.
    /// </summary>
    private int[]                   comboFingerID = null;
    /// <summary>
    /// Each row holds comboMax positions. comboSize[i] of them are in use, and the last used one is
    /// the point that proximity is measured from.
    /// </summary>
    private Vector3[][]             comboPosition = null;
    private int[]                   comboSize = null;
    private int                     numCombos;
    private int                     bestComboSize;

    private float                   slowMoTimer;
    private int                     scoreMultiplier;
    private float                   scoreMultiplierTimer;
    private float                   frenzyTimer;

    private int                     fontScoreIndex;
    private int                     fontScore2Index;
    private int                     fontBestIndex;
    private int                     fontBestHeight;
    /// <summary>
    /// Slide progress from 0 (hidden) to 1 (fully shown). OnGUI eases it with SmoothStep before
    /// turning it into a pixel offset.
    /// </summary>
    private float                   scoreOffsetRatio;
    private float                   strikeOffsetRatio;

    private int                     pauseSpriteIndex;
    private int                     pauseFrameWidth;
    private int                     pauseHeight;
    /// <summary>
    /// Time fed to the pause sprite animation. It runs up to pauseDuration outside GAME and back to
    /// 0 in GAME, which plays the animation forward or in reverse.
    /// </summary>
    private float                   pauseTimer;
    private float                   pauseDuration;
    private int                     strikeSpriteIndex;
    private int                     strikeFrameWidth;
    private int                     strikeChapterIndexNoStrike;
    private int                     strikeChapterIndexAddStrike;
    private int                     strikeChapterIndexRemoveStrike;
    private int                     strikeChapterIndexStrike;
    /// <summary>
    /// strikeState and strikeTime hold one entry per strike icon. strikeTime is the animation
    /// clock, which is reset whenever an icon changes chapter.
    /// </summary>
    private StrikeState[]           strikeState = null;
    private float[]                 strikeTime = null;
    private float                   scoreMultiplierTime;
    /// <summary>
    /// How far the HUD is pushed off screen when hidden: the width of all the strike icons
    /// together.
    /// </summary>
    private float                   scoreSpriteOffscreenAmount;

    private float                   elapsedTime;

    private int                     fodderSliceCount;
    private int                     slowMoSliceCount;

    private float                   gameOverTimeUpDuration;

    /// <summary>
    /// Counts down in UpdateUI. When it reaches 0 or below, UpdateUI calls FailGame with FINAL.
    /// </summary>
    private float                   gameOverTransitionTime;
    
    private int[]                   achievementID = null;
    /// <summary>
    /// Local record of unlocked achievements. It keeps UnlockAchievement from reporting an
    /// achievement twice.
    /// </summary>
    private bool[]                  achievementUnlocked = null;

    private MeshRenderer            slowMoObjectMeshRenderer = null;

    /// <summary>
    /// Lets UpdateAchievementUnlocked query the app manager only on its first call.
    /// </summary>
    private bool                    firstLaunch;

    // Functions

    void Start()
    {
        // On the editors and the Windows player this caps the frame rate and zeroes the stored
        // stats before they are read below, so every launch there starts with no best score or
        // totals.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
        	Application.platform == RuntimePlatform.OSXEditor ||
        	Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.targetFrameRate = 30;

            PlayerPrefs.SetInt("bestScore", 0);
            PlayerPrefs.SetInt("totalSlicedCheeses", 0);
            PlayerPrefs.SetInt("totalGames", 0);
        }

        // Collaborators are found by object name. If an object is missing, the GetComponent call
        // on the null result throws and Start stops.
        appManager = GameObject.Find("AppManager");
        appManagerScript = appManager.GetComponent<AppManagerScript>();

        uiManager = GameObject.Find("UIManager");
        uiManagerScript = uiManager.GetComponent<UIManagerScript>();

        // PlayerPrefs.GetInt returns 0 for keys never written, so a first run starts with zero
        // stats.
        bestScore = PlayerPrefs.GetInt("bestScore");
        totalSlicedCheeses = PlayerPrefs.GetInt("totalSlicedCheeses");
        totalGames = PlayerPrefs.GetInt("totalGames");

        dispatcher = GameObject.Find("Dispatcher");
        dispatcherScript = dispatcher.GetComponent<DispatcherScript>();

        cameraMain = GameObject.Find("CameraMain");
        cameraMainScript = cameraMain.GetComponent<CameraScript>();

        // Initialize all particle effects
        DisableEffect(effectComboX3);
        DisableEffect(effectComboX4);
        DisableEffect(effectComboX5);
        DisableEffect(effectComboX6);
        DisableEffect(effectComboX7);
        DisableEffect(effectComboX8);
        DisableEffect(effectComboX9);
        DisableEffect(effectBonus);
        DisableEffect(effectX2);
        DisableEffect(effectX4);
        DisableEffect(effectComboX3);
        DisableEffect(effectScoreMultiplier);
        DisableEffect(effectScoreMultiplierX2);
        DisableEffect(effectScoreMultiplierX4);

        // These must be allocated before any slice arrives, since RegisterSlice and
        // UpdateGameLogic index them without checks.
        comboLifetime = new float[comboCount];
        comboFingerID = new int[comboCount];
        comboPosition = new Vector3[comboCount][];
        comboSize = new int[comboCount];

        for (int i=0; i<comboCount; i++)
        {
            // Marks every slot free. Each row has room for comboMax positions, so a growing chain
            // never resizes.
            comboFingerID[i] = -1;
            comboPosition[i] = new Vector3[comboMax];
        }

        // A ratio of 0 keeps the HUD fully off screen, and OnGUI draws nothing until it rises.
        scoreOffsetRatio = 0.0f;
        strikeOffsetRatio = 0.0f;

        fontScoreIndex = uiManagerScript.GetFontIndex("FontScore");
        fontScore2Index = uiManagerScript.GetFontIndex("FontScore2");
        fontBestIndex = uiManagerScript.GetFontIndex("FontSmall");
        fontBestHeight = uiManagerScript.GetFontHeight(fontBestIndex);

        pauseSpriteIndex = uiManagerScript.GetSpriteIndex("Pause");
        pauseFrameWidth = uiManagerScript.GetSpriteFrameWidth(pauseSpriteIndex);
        pauseHeight = uiManagerScript.GetSpriteHeight(pauseSpriteIndex);
        pauseDuration = uiManagerScript.GetSpriteDuration(pauseSpriteIndex);

        strikeSpriteIndex = uiManagerScript.GetSpriteIndex("Strike");
        strikeFrameWidth = uiManagerScript.GetSpriteFrameWidth(strikeSpriteIndex);
        strikeChapterIndexNoStrike = uiManagerScript.GetSpriteChapterIndex(strikeSpriteIndex, "NoStrike");
        strikeChapterIndexAddStrike = uiManagerScript.GetSpriteChapterIndex(strikeSpriteIndex, "AddStrike");
        strikeChapterIndexRemoveStrike = uiManagerScript.GetSpriteChapterIndex(strikeSpriteIndex, "RemoveStrike");
        strikeChapterIndexStrike = uiManagerScript.GetSpriteChapterIndex(strikeSpriteIndex, "Strike");

        // One state and one clock per strike icon, all starting empty at time 0.
        strikeState = new StrikeState[maximumStrikes];
        strikeTime = new float[maximumStrikes];

        for (int i=0; i<maximumStrikes; i++)
        {
            strikeState[i] = StrikeState.NOSTRIKE;
            strikeTime[i] = 0.0f;
        }

        // For example, icons 40 pixels wide and 3 strikes give 120 pixels, enough to slide the
        // whole strike row out of view.
        scoreSpriteOffscreenAmount = strikeFrameWidth * maximumStrikes;

        // The enum's last entry gives the count, 12, used to size both arrays.
        int achievementMax = (int) AchievementType.ACHIEVEMENT_MAX;

        achievementID = new int[achievementMax];
        achievementUnlocked = new bool[achievementMax];

        // Lets the next UpdateAchievementUnlocked call fetch the unlock states once.
        firstLaunch = true;

        // Each call parses its numeric string into the slot for that achievement.
        SetAchievementID(AchievementType.ACHIEVEMENT_SLICE50, "1306232");
        SetAchievementID(AchievementType.ACHIEVEMENT_SLICE100, "1306242");
        SetAchievementID(AchievementType.ACHIEVEMENT_SLICE500, "1306252");
        SetAchievementID(AchievementType.ACHIEVEMENT_SLICE1000, "1306262");
        SetAchievementID(AchievementType.ACHIEVEMENT_SLICE2000, "1318332");
        SetAchievementID(AchievementType.ACHIEVEMENT_PLAY10GAMES, "1318342");
        SetAchievementID(AchievementType.ACHIEVEMENT_PLAY25GAMES, "1318352");
        SetAchievementID(AchievementType.ACHIEVEMENT_PLAY50GAMES, "1318362");
        SetAchievementID(AchievementType.ACHIEVEMENT_PLAY100GAMES, "1318372");
        SetAchievementID(AchievementType.ACHIEVEMENT_X3COMBO, "1318402");
        SetAchievementID(AchievementType.ACHIEVEMENT_X4COMBO, "1318412");
        SetAchievementID(AchievementType.ACHIEVEMENT_X5COMBO, "1318422");

        // The slow-motion overlay is optional. Its renderer is hidden until a slow-motion item is
        // sliced.
        if (slowMoObject)
        {
            slowMoObjectMeshRenderer = slowMoObject.GetComponent<MeshRenderer>();
            slowMoObjectMeshRenderer.enabled = false;
        }

        // The game waits in MENU until StartGame is called.
        gameState = GameState.MENU;
    }

    /// <summary>
    /// Stores the numeric form of an achievement ID. A null ID leaves the slot at 0, and a string
    /// that isn't a number makes int.Parse throw.
    /// </summary>
    private void SetAchievementID(AchievementType type, string ID)
    {
        int index = (int) type;

        if (ID != null)
        {
            achievementID[index] = int.Parse(ID);
        }
    }

    public void UpdateAchievementUnlocked()
    {
        // Runs once. Later calls return at once, so a change made outside the game only shows
        // through VerifyAchievements.
        if (!firstLaunch)
            return;

        int achievementMax = (int) AchievementType.ACHIEVEMENT_MAX;

        int i;
        
        for (i=0; i<achievementMax; i++)
        {
            // The app manager takes the ID as a string, so the stored int is converted back.
            if (appManagerScript.IsAchievementUnlocked(achievementID[i].ToString()))
            {
                achievementUnlocked[i] = true;
            }
            else
            {
                achievementUnlocked[i] = false;
            }
        }
        
        firstLaunch = false;
    }

    /// <summary>
    /// Reports an achievement and plays the unlock sound, but only if the local flag shows it
    /// locked. The flag is then set so that later threshold hits stay silent.
    /// </summary>
    private void UnlockAchievement(AchievementType type)
    {
        int index = (int) type;
        
        if (!achievementUnlocked[index])
        {
            Debug.Log("UnlockAchievement(" + type + ") achievementID=" + achievementID[index] + "  index =" + index);
            
            appManagerScript.UnlockAchievement(achievementID[index]);
            appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.UNLOCK);
            
            achievementUnlocked[index] = true;
        }
    }

    public bool IsStateGame()
    {
        return (gameState == GameState.GAME);
    }

    public bool IsStatePaused()
    {
        return (gameState == GameState.PAUSED);
    }

    /// <summary>
    /// Refreshes every unlock flag from the external achievement store, then lowers the slice and
    /// game totals so that each count achievement still locked is reached on the very next
    /// increment.
    /// </summary>
    public void VerifyAchievements()
    {
        int i;
        int achievementMax = (int) AchievementType.ACHIEVEMENT_MAX;

        for (i=0; i<achievementMax; i++)
        {
            string isUnlocked = OpenFeint.GetAchivementElementByIdAndField(achievementID[i], "isUnlocked");

            // An empty field or "0" counts as locked, and any other number counts as unlocked.
            if ((isUnlocked.Length == 0) || (int.Parse(isUnlocked) == 0))
            {
                achievementUnlocked[i] = false;
            }
            else
            {
                achievementUnlocked[i] = true;
            }
        }

        // The checks run from the highest threshold down, so the lowest locked one wins. For
        // example, with 620 slices and SLICE2000, SLICE1000 and SLICE500 locked, the total is
        // capped at 1999, then 999, then 499. If SLICE100 is unlocked it stays at 499, so the next
        // slice makes 500 and hits the exact check in RegisterSlice.
        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_SLICE2000])
        {
            if (totalSlicedCheeses > 1999)
            {
                totalSlicedCheeses = 1999;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_SLICE1000])
        {
            if (totalSlicedCheeses > 999)
            {
                totalSlicedCheeses = 999;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_SLICE500])
        {
            if (totalSlicedCheeses > 499)
            {
                totalSlicedCheeses = 499;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_SLICE100])
        {
            if (totalSlicedCheeses > 99)
            {
                totalSlicedCheeses = 99;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_SLICE50])
        {
            if (totalSlicedCheeses > 49)
            {
                totalSlicedCheeses = 49;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_PLAY100GAMES])
        {
            if (totalGames > 99)
            {
                totalGames = 99;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_PLAY50GAMES])
        {
            if (totalGames > 49)
            {
                totalGames = 49;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_PLAY25GAMES])
        {
            if (totalGames > 24)
            {
                totalGames = 24;
            }
        }

        if (!achievementUnlocked[(int)AchievementType.ACHIEVEMENT_PLAY10GAMES])
        {
            if (totalGames > 9)
            {
                totalGames = 9;
            }
        }
    }

    /// <summary>
    /// Resets the per-game counters and timers, starts the dispatcher's first wave, and enters
    /// GAME. Combo slots and the multiplier are cleared by QuitGame rather than here.
    /// </summary>
    public void StartGame(GameType type)
    {
        gameType = type;
        strikes = 0;
        strikeWaitTimer = 0.0f;
        gameTime = initialTime;
        score = 0;
        scoreMultiplier = 1;
        slowMoTimer = 0.0f;
        frenzyTimer = 0.0f;
        // The localized prefix is joined with the best score as it stood when the game started.
        bestScoreText = LocaleManager.Instance.GetString("IDS_BEST_SCORE") + bestScore.ToString();
        numCombos = 0;
        bestComboSize = 0;
        elapsedTime = 0.0f;
        fodderSliceCount = 0;
        slowMoSliceCount = 0;

        // The wave is started before the state becomes GAME.
        dispatcherScript.StartWave();

        gameState = GameState.GAME;
    }

    /// <summary>
    /// Ignored unless playing, so calls from menus or game over do nothing. The camera, dispatcher
    /// and app manager all switch to their pause states together.
    /// </summary>
    public void PauseGame()
    {
        if (gameState == GameState.GAME)
        {
            cameraMainScript.SetState(CameraScript.CameraState.PAUSE);
            dispatcherScript.Pause();
            appManagerScript.SetState(AppManagerScript.MenuState.PAUSED);
            gameState = GameState.PAUSED;
        }
    }

    /// <summary>
    /// Undoes PauseGame without checking the current state, so it also forces GAME if called from
    /// elsewhere.
    /// </summary>
    public void ResumeGame()
    {
        cameraMainScript.SetState(CameraScript.CameraState.GAME);
        dispatcherScript.Resume();
        appManagerScript.SetState(AppManagerScript.MenuState.GAME);
        gameState = GameState.GAME;
    }

    /// <summary>
    /// Returns to the menu after resetting the dispatcher. Unlike QuitGame, it submits nothing and
    /// saves nothing.
    /// </summary>
    public void ResetGame()
    {
        dispatcherScript.Reset();
        gameState = GameState.MENU;
    }

    /// <summary>
    /// Ends the run: it stops spawning, drops open combos without scoring them, clears the
    /// multiplier, restores normal time, records the best score, submits the score and saves the
    /// slice total.
    /// </summary>
    public void QuitGame()
    {
        dispatcherScript.Kill();

        // Freeing the slots here means combos still open at the end never reach the payout in
        // UpdateGameLogic.
        for (int i=0; i<comboCount; i++)
        {
            comboFingerID[i] = -1;
        }

        gameTime = 0.0f;
        scoreMultiplier = 1;

        DisableEffect(effectScoreMultiplier);
        DisableEffect(effectScoreMultiplierX2);
        DisableEffect(effectScoreMultiplierX4);
        
        // Slow motion may still have timeScale lowered. Resetting it here keeps menus running at
        // normal speed.
        Time.timeScale = 1.0f;

        if (slowMoObjectMeshRenderer)
            slowMoObjectMeshRenderer.enabled = false;

        // PlayerPrefs is written only when this score beats the stored best.
        SetBestScore(score);

        string leaderboardID = LocaleManager.Instance.GetString("LEADERBOARD_HIGHSCORE");
        
        appManagerScript.SubmitScore(leaderboardID, score);

        // The slice total is saved only here, while totalGames is saved in FailGame.
        PlayerPrefs.SetInt("totalSlicedCheeses", totalSlicedCheeses);

        // FailGame sets GAMEOVER right after this call, so a run that ended by failing stays in
        // GAMEOVER.
        gameState = GameState.MENU;
    }

    /// <summary>
    /// Starts the end of a run. It stops spawning, enters GAMEOVERTRANSITION and picks that
    /// failure's transition length. UpdateUI later sends FINAL, or a zero length finishes in this
    /// same call.
    /// </summary>
    public void FailGame(FailGameType type)
    {
        // Stops the dispatcher at once, so no new items appear during the transition.
        dispatcherScript.Kill();

        gameState = GameState.GAMEOVERTRANSITION;

        if (type == FailGameType.MAXSTRIKES)
        {
            gameOverTransitionTime = gameOverMaxStrikesDuration;
        }
        else if (type == FailGameType.TIMEUP)
        {
            gameOverTransitionTime = gameOverTimeUpDuration;
        }
        else if (type == FailGameType.HITBOMB)
        {
            gameOverTransitionTime = gameOverHitBombDuration;
        }
        else if (type == FailGameType.HITOBSTRUCTION)
        {
            gameOverTransitionTime = gameOverHitObstructionDuration;
        }

        // FINAL matches none of the branches above, so it keeps the countdown value that has just
        // run out. Either way it reaches the finishing code.
        if (type == FailGameType.FINAL || gameOverTransitionTime == 0.0f)
        {
            appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.GAME_LOSE);

            // Counts the finished game and saves it before checking the games-played thresholds.
            totalGames++;

            PlayerPrefs.SetInt("totalGames", totalGames);

            // Exact equality, so VerifyAchievements caps totalGames just below the next locked
            // threshold to keep these reachable.
            if (totalGames == 10)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_PLAY10GAMES);
            }
            else if (totalGames == 25)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_PLAY25GAMES);
            }
            else if (totalGames == 50)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_PLAY50GAMES);
            }
            else if (totalGames == 100)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_PLAY100GAMES);
            }

            appManagerScript.SetState(AppManagerScript.MenuState.GAMEOVER);
            cameraMainScript.SetState(CameraScript.CameraState.GAMEOVER);

            // QuitGame sets MENU, so GAMEOVER has to be set after it.
            QuitGame();

            gameState = GameState.GAMEOVER;
        }
    }

    public GameType GetGameType()
    {
        return gameType;
    }

    /// <summary>
    /// Saves and returns true only for a strictly higher score. A tie keeps the old best.
    /// </summary>
    public bool SetBestScore(int score)
    {
        if (score > bestScore)
        {
            bestScore = score;
            PlayerPrefs.SetInt("bestScore", bestScore);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Still holds the finished game's score after QuitGame, until StartGame resets it.
    /// </summary>
    public int GetLastScore()
    {
        return score;
    }

    public int GetBestScore()
    {
        return bestScore;
    }

    public int GetNumCombos()
    {
        return numCombos;
    }

    public int GetBestComboSize()
    {
        return bestComboSize;
    }

    public float GetElapsedTime()
    {
        return elapsedTime;
    }

    public int GetStrikes()
    {
        return strikes;
    }

    public int GetFodderSliceCount()
    {
        return fodderSliceCount;
    }

    public int GetSlowMoSliceCount()
    {
        return slowMoSliceCount;
    }

    /// <summary>
    /// Applies one sliced item. Bombs strike or cost time, slow-motion and frenzy items start their
    /// timers, bonuses undo a strike or add time, and any other type scores, extends or opens a
    /// combo, and counts toward the slice achievements.
    /// </summary>
    public void RegisterSlice(DispatcherScript.FodderType type, DispatcherScript.FodderSubType subType, int fingerID, Vector3 position)
    {
        // Slices during pause, menus or the game-over transition are ignored.
        if (gameState != GameState.GAME)
            return;

        if (type == DispatcherScript.FodderType.BOMB)
        {
            // A bomb in STANDARD mode costs a strike, still subject to Strike's wait timer. In
            // TIMED mode it costs bombTimePenalty seconds.
            if (gameType == GameType.STANDARD)
            {
                Strike();
            }
            else if (gameType == GameType.TIMED)
            {
                // For example, 8 seconds left and a 10-second penalty give -2, which fails the
                // game right away.
                gameTime -= bombTimePenalty;

                if (gameTime <= 0)
                {
                    FailGame(FailGameType.TIMEUP);
                }
            }

            cameraMainScript.Shake(1.0f);
        }
        else if (type == DispatcherScript.FodderType.SLOWMO )
        {
            appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.FREEZE);

            // The timer is in real seconds, so slow motion lasts slowMoDuration no matter how slow
            // the game runs. A second slow-motion slice restarts it.
            Time.timeScale = slowMoTimeScale;
            slowMoTimer = slowMoDuration;

            cameraMainScript.Sway(slowMoDuration);

            if (slowMoObjectMeshRenderer)
                slowMoObjectMeshRenderer.enabled = true;
            
            // Slow-motion slices are counted apart from fodderSliceCount and add no score.
            slowMoSliceCount++;
        }
        else if (type == DispatcherScript.FodderType.FRENZY )
        {
            appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.FRENZY);
            
            dispatcherScript.Frenzy();
            frenzyTimer = frenzyDuration;
            
            fodderSliceCount++;
        }
        else if (type == DispatcherScript.FodderType.BONUS )
        {
            if (gameType == GameType.STANDARD)
            {
                // A bonus removes one strike but never goes below 0. OnGUI then plays that icon's
                // remove animation.
                if (strikes > 0)
                    strikes--;
            }
            else if (gameType == GameType.TIMED)
            {
                // Timed bonuses always add 10 seconds, a fixed amount separate from
                // bombTimePenalty.
                gameTime += 10.0f;
            }

            fodderSliceCount++;
        }
        else
        {
            // Every other item type lands here: it scores and can join a combo.
            fodderSliceCount++;

            int i;
            bool found = false;
            
            // Looks for a chain from the same finger whose last slice is close enough and that
            // still has room. The first one found takes the slice.
            for (i=0; i<comboCount; i++)
            {
                if (comboFingerID[i] == fingerID)
                {
                    // The last stored position of the chain is at comboSize-1.
                    float xDistance = Mathf.Abs(position.x - comboPosition[i][comboSize[i]-1].x);
                    float yDistance = Mathf.Abs(position.y - comboPosition[i][comboSize[i]-1].y);
                    
                    if (xDistance < comboDefaultProximity && yDistance < comboDefaultProximity && comboSize[i] < comboMax)
                    {
                        // A chain takes at most comboMax slices; a slice past that starts a new
                        // one. Changing the proximity or lifetime settings changes how fast a
                        // chain can grow toward that size.
                        comboPosition[i][comboSize[i]] = position;
                        comboSize[i]++;
                        found = true;
                        break;
                    }
                }
            }
            
            // No chain accepted the slice, so it opens a new one in the first free slot. If all
            // slots are busy, the slice still scores but joins no combo.
            if (!found)
            {
                for (i=0; i<comboCount; i++)
                {
                    if (comboFingerID[i] == -1)
                    {
                        comboLifetime[i] = comboDefaultLifetime;
                        comboFingerID[i] = fingerID;
                        comboPosition[i][0] = position;
                        comboSize[i] = 1;
                        break;
                    }
                }
            }

            // Each plain slice is worth 1 times the current multiplier, so 1, 2, 4 and so on.
            score += 1 * scoreMultiplier;
            totalSlicedCheeses++;

            // Exact equality, so each threshold fires only when the total passes that value.
            // VerifyAchievements caps the total to keep a locked threshold reachable.
            if (totalSlicedCheeses == 50)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_SLICE50);
            }
            else if (totalSlicedCheeses == 100)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_SLICE100);
            }
            else if (totalSlicedCheeses == 500)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_SLICE500);
            }
            else if (totalSlicedCheeses == 1000)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_SLICE1000);
            }
            else if (totalSlicedCheeses == 2000)
            {
                UnlockAchievement(AchievementType.ACHIEVEMENT_SLICE2000);
            }
        }
    }

    /// <summary>
    /// Doubles the score multiplier and restarts its countdown. The first and second doublings show
    /// the x2 and x4 effects; later ones keep doubling with no new effect.
    /// </summary>
    public void RegisterChunkSlice(Vector3 position)
    {
        if (gameState != GameState.GAME)
            return;
        
        // Multipliers go 1, 2, 4, 8 and so on, and only the timer running out in UpdateGameLogic
        // returns it to 1.
        scoreMultiplier *= 2;
        
        // Every chunk slice restarts the full duration, even if time was still left.
        scoreMultiplierTimer = scoreMultiplierDuration;
        
        // At 2, the X2 indicator turns on. At 4, X2 is switched off and X4 on, so only one of them
        // shows at a time.
        if (scoreMultiplier == 2)
        {
            PlayEffect(effectX2, position);
            EnableEffect(effectScoreMultiplierX2);
        }
        else if (scoreMultiplier == 4)
        {
            PlayEffect(effectX4, position);
            DisableEffect(effectScoreMultiplierX2);
            EnableEffect(effectScoreMultiplierX4);
        }

        EnableEffect(effectScoreMultiplier);

        appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.SCORE_MULTIPLIER);
    }

    /// <summary>
    /// Slicing an obstruction shakes the camera and costs a strike in STANDARD mode. In TIMED mode
    /// Strike does nothing, so only the shake happens.
    /// </summary>
    public void RegisterObstructionSlice(Vector3 position)
    {
        if (gameState != GameState.GAME)
            return;
        
        cameraMainScript.Shake(1.0f);
        Strike();
    }

    /// <summary>
    /// Called when an item reaches the ground. Unlike the slice handlers, it acts in any state but
    /// MENU, so during pause or the game-over transition it can still reach Strike, whose cap and
    /// wait timer then apply.
    /// </summary>
    public void RegisterGroundHit(DispatcherScript.FodderType type)
    {
        if (gameState == GameState.MENU)
            return;
        
        // Special items and bombs can fall without penalty. Only plain items cost a strike.
        if ((type == DispatcherScript.FodderType.BONUS) ||
            (type == DispatcherScript.FodderType.FRENZY) ||
            (type == DispatcherScript.FodderType.SLOWMO) ||
            (type == DispatcherScript.FodderType.MULTISLICE) ||
            (type == DispatcherScript.FodderType.BOMB))
        {
            return;
        }
        
        // While frenzy is active, dropped items cost nothing.
        if (frenzyTimer > 0.0f)
        {
            return;
        }

        Strike();
    }

    /// <summary>
    /// Adds a strike in STANDARD mode, unless the limit is reached or the post-strike wait is still
    /// running. Reaching the limit starts the game-over transition.
    /// </summary>
    private void Strike()
    {
        if (gameType == GameType.STANDARD)
        {
            // strikeWaitTimer is clamped to exactly 0 in UpdateGameLogic, so this equality holds
            // once the wait is over.
            if (strikes < maximumStrikes && strikeWaitTimer == 0.0f)
            {
                strikes++;

                // With maximumStrikes 3, the third strike fails the game. The wait timer and sound
                // below still run in that same call.
                if (strikes == maximumStrikes)
                {
                    FailGame(FailGameType.MAXSTRIKES);
                }

				// Several items landing within strikeWaitDuration cost only one strike.
				strikeWaitTimer = strikeWaitDuration;

                appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.MISSED_CHEESE);
            }
        }
    }

    /// <summary>
    /// Stops emission on the effect's root and on its direct children only. Deeper descendants are
    /// left as they are, and a null effect is skipped.
    /// </summary>
    private void DisableEffect(Transform effect)
    {
        if (effect)
        {
            ParticleEmitter mainEmitter = effect.GetComponent<ParticleEmitter>();
            
            if (mainEmitter)
            {
                mainEmitter.emit = false;
            }
            
            // Only direct children are visited. A grandchild emitter would keep its current
            // setting.
            int numSubeffects = effect.childCount;
            
            for (int i=0; i<numSubeffects; i++)
            {
                GameObject subeffect = effect.GetChild(i).gameObject;
                mainEmitter = subeffect.GetComponent<ParticleEmitter>();
                
                if (mainEmitter)
                {
                    mainEmitter.emit = false;
                }
            }
        }
    }

    /// <summary>
    /// Mirror of DisableEffect that turns emission on for the same root and direct children.
    /// </summary>
    private void EnableEffect(Transform effect)
    {
        if (effect)
        {
            ParticleEmitter mainEmitter = effect.GetComponent<ParticleEmitter>();
            
            if (mainEmitter)
            {
                mainEmitter.emit = true;
            }
            
            int numSubeffects = effect.childCount;
            
            for (int i=0; i<numSubeffects; i++)
            {
                GameObject subeffect = effect.GetChild(i).gameObject;
                mainEmitter = subeffect.GetComponent<ParticleEmitter>();
                
                if (mainEmitter)
                {
                    mainEmitter.emit = true;
                }
            }
        }
    }

    /// <summary>
    /// Spawns a one-shot copy of the effect at a position and leaves the template untouched.
    /// Auto-destruct on each animator removes the copy once its particles have died out.
    /// </summary>
    private void PlayEffect(Transform effect, Vector3 position)
    {
        if (effect)
        {
            // The editor-linked template is cloned, so several copies can play at once.
            Transform newEffect = (Transform) Instantiate(effect);
            newEffect.position = position;
            
            ParticleEmitter mainEmitter = newEffect.GetComponent<ParticleEmitter>();
            ParticleAnimator mainAnimator = newEffect.GetComponent<ParticleAnimator>();
            
            if (mainEmitter)
            {
                mainEmitter.emit = true;
            }
            
            if (mainAnimator)
            {
                // Without this, the spawned copy would stay in the scene after its particles
                // ended.
                mainAnimator.autodestruct = true;
            }
            
            int numSubeffects = newEffect.childCount;
            
            for (int i=0; i<numSubeffects; i++)
            {
                GameObject subeffect = newEffect.GetChild(i).gameObject;
                mainEmitter = subeffect.GetComponent<ParticleEmitter>();
                mainAnimator = subeffect.GetComponent<ParticleAnimator>();
                
                if (mainEmitter)
                {
                    mainEmitter.emit = true;
                }
                
                if (mainAnimator)
                {
                    mainAnimator.autodestruct = true;
                }
            }
        }
    }

    public GameState GetState()
    {
        return gameState;
    }

    /// <summary>
    /// The UI runs before the game logic, so a FINAL from the game-over countdown is handled before
    /// this frame's timers move.
    /// </summary>
    void Update()
    {
        UpdateUI();
        UpdateGameLogic();
    }

    /// <summary>
    /// Advances every game timer. The combo lifetimes use scaled time; everything else, including
    /// the TIMED clock and elapsedTime, uses real seconds. Combo payout, the ends of slow motion
    /// and the multiplier, and the time-up check run only in GAME.
    /// </summary>
    private void UpdateGameLogic()
    {
        // Dividing by timeScale turns scaled frame time back into real time. For example, 0.022
        // scaled seconds at a timeScale of 0.66 is about 0.033 real seconds.
        float deltaTime = Time.deltaTime / Time.timeScale;

        for (int i=0; i<maximumStrikes; i++)
        {
            strikeTime[i] += deltaTime;
        }

        scoreMultiplierTime += deltaTime;

        // The wait counts down in every state, including pause and menus.
        if (strikeWaitTimer > 0.0f)
        {
            strikeWaitTimer -= deltaTime;

            // The overshoot is clamped to exactly 0 because Strike checks for equality.
            if (strikeWaitTimer < 0.0f)
            {
                strikeWaitTimer = 0.0f;
            }
        }

        if (gameState == GameState.GAME)
        {
            int i;

            for (i=0; i<comboCount; i++)
            {
                // Only open chains that are still running count down. Each one closes when its
                // lifetime passes 0.
                if (comboFingerID[i] != -1 && comboLifetime[i] > 0)
                {
                    // Scaled time, so a chain stays open longer in real time during slow motion.
                    comboLifetime[i] -= Time.deltaTime;
                    
                    if (comboLifetime[i] <= 0)
                    {
                        // Chains of fewer than 3 slices close without any reward.
                        if (comboSize[i] >= 3)
                        {
                            // The effect spawns at the mean of the chain's stored positions,
                            // averaged over each axis.
                            Vector3 chunkMedianPosition;
                            chunkMedianPosition.x = 0.0f;
                            chunkMedianPosition.y = 0.0f;
                            chunkMedianPosition.z = 0.0f;
                            
                            for (int j=0; j<comboSize[i]; j++)
                            {
                                chunkMedianPosition.x += comboPosition[i][j].x;
                                chunkMedianPosition.y += comboPosition[i][j].y;
                                chunkMedianPosition.z += comboPosition[i][j].z;
                            }
                            
                            chunkMedianPosition.x /= comboSize[i];
                            chunkMedianPosition.y /= comboSize[i];
                            chunkMedianPosition.z /= comboSize[i];

                            appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.COMBO);

                            // For sizes 3 to 8 the bonus is 5 times (size - 2). Sizes 9 and 10
                            // both give 35. For example, a size-4 chain at multiplier 2 adds 10 ×
                            // 2 = 20.
                            switch (comboSize[i])
                            {
                                case 3:
                                {
                                    score += 5 * scoreMultiplier;
                                    UnlockAchievement(AchievementType.ACHIEVEMENT_X3COMBO);
                                    PlayEffect(effectComboX3, chunkMedianPosition);
                                    break;
                                }

                                case 4:
                                {
                                    score += 10 * scoreMultiplier;
                                    UnlockAchievement(AchievementType.ACHIEVEMENT_X4COMBO);
                                    PlayEffect(effectComboX4, chunkMedianPosition);
                                    break;
                                }

                                case 5:
                                {
                                    score += 15 * scoreMultiplier;
                                    UnlockAchievement(AchievementType.ACHIEVEMENT_X5COMBO);
                                    PlayEffect(effectComboX5, chunkMedianPosition);
                                    break;
                                }

                                case 6:
                                {
                                    score += 20 * scoreMultiplier;
                                    PlayEffect(effectComboX6, chunkMedianPosition);
                                    break;
                                }

                                case 7:
                                {
                                    score += 25 * scoreMultiplier;
                                    PlayEffect(effectComboX7, chunkMedianPosition);
                                    break;
                                }

                                case 8:
                                {
                                    score += 30 * scoreMultiplier;
                                    PlayEffect(effectComboX8, chunkMedianPosition);
                                    break;
                                }

                                default:
                                {
                                    score += 35 * scoreMultiplier;
                                    PlayEffect(effectComboX9, chunkMedianPosition);
                                    break;
                                }
                            }

                            numCombos++;

                            if (bestComboSize < comboSize[i])
                            {
                                bestComboSize = comboSize[i];
                            }
                        }

                        // Frees the slot whether or not the chain paid out.
                        comboFingerID[i] = -1;
                    }
                }
            }
            
            // When slow motion ends, normal time comes back and the overlay is hidden.
            if (slowMoTimer > 0)
            {
                slowMoTimer -= deltaTime;
                
                if (slowMoTimer <= 0)
                {
                    Time.timeScale = 1.0f;
                    
                    if (slowMoObjectMeshRenderer)
                        slowMoObjectMeshRenderer.enabled = false;
                }
            }
            
            // When the multiplier expires it drops to 1 and all three indicator effects stop.
            if (scoreMultiplierTimer > 0)
            {
                scoreMultiplierTimer -= deltaTime;
                
                if (scoreMultiplierTimer <= 0)
                {
                    scoreMultiplier = 1;
                    
                    DisableEffect(effectScoreMultiplier);
                    DisableEffect(effectScoreMultiplierX2);
                    DisableEffect(effectScoreMultiplierX4);
                }
            }
            
            if (frenzyTimer > 0)
            {
                // This is the same real-time step as deltaTime.
                frenzyTimer -= Time.deltaTime/Time.timeScale;
            }
            
            elapsedTime += deltaTime;
            
            // The TIMED clock runs on real time, so slow motion doesn't stretch it. Reaching 0 or
            // below fails the game.
            if (gameType == GameType.TIMED)
            {
                gameTime -= deltaTime;
                
                if (gameTime <= 0)
                {
                    FailGame(FailGameType.TIMEUP);
                }
            }
        }
    }

    /// <summary>
    /// Reads taps on the pause button, moves the HUD slide ratios and the pause animation clock,
    /// and runs the game-over countdown that sends FINAL to FailGame. Every step uses real time.
    /// </summary>
    private void UpdateUI()
    {
        float deltaTime = Time.deltaTime / Time.timeScale;

        // Touch handling
        bool touchedScreen = false;
        Vector2 touchPos = new Vector2();
        
        // On iPhone only the first touch counts, and only on the frame it ends. Elsewhere a left
        // mouse release counts.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                
                touchedScreen = (touch.phase == TouchPhase.Ended);
                touchPos = touch.position;
            }
        }
        else
        {
            touchedScreen = Input.GetMouseButtonUp(0);

            if (touchedScreen)
            {
                touchPos = Input.mousePosition;
            }
        }
        
        if (touchedScreen && gameState == GameState.GAME)
        {
            // Input measures y from the bottom of the screen. Flipping it matches the top-left
            // origin used to draw the pause sprite.
            touchPos.y = Screen.height - touchPos.y;
            
            // A tap inside the pause sprite's rectangle at the top-left corner pauses the game. It
            // is only checked during GAME.
            if (touchPos.x > 0 && touchPos.x < pauseFrameWidth && touchPos.y > 0 && touchPos.y < pauseHeight)
            {
                appManagerScript.PlayAudioClip(uiGenericShortClip);
                
                PauseGame();
            }
        }

        // The score HUD slides out in MENU and slides in in every other state, including PAUSED
        // and GAMEOVER.
        if (gameState == GameState.MENU)
        {
            if (scoreOffsetRatio > 0.0f)
            {
                scoreOffsetRatio -= deltaTime/scoreOffsetDuration;

                if (scoreOffsetRatio < 0.0f)
                {
                    scoreOffsetRatio = 0.0f;
                }
            }
        }
        else
        {
            if (scoreOffsetRatio < 1.0f)
            {
                scoreOffsetRatio += deltaTime/scoreOffsetDuration;

                if (scoreOffsetRatio > 1.0f)
                {
                    scoreOffsetRatio = 1.0f;
                }
            }
        }

        // The strike row also hides while frenzy runs, since dropped items cost nothing then.
        if (gameState == GameState.MENU || frenzyTimer > 0.0f)
        {
            if (strikeOffsetRatio > 0.0f)
            {
                strikeOffsetRatio -= deltaTime/strikeOffsetDuration;

                if (strikeOffsetRatio < 0.0f)
                {
                    strikeOffsetRatio = 0.0f;
                }
            }
        }
        else
        {
            if (strikeOffsetRatio < 1.0f)
            {
                strikeOffsetRatio += deltaTime/strikeOffsetDuration;

                if (strikeOffsetRatio > 1.0f)
                {
                    strikeOffsetRatio = 1.0f;
                }
            }
        }

        // The pause animation plays forward outside GAME and rewinds during play, and is clamped
        // between 0 and pauseDuration.
        if (gameState != GameState.GAME)
        {
            pauseTimer += deltaTime;

            if (pauseTimer > pauseDuration)
            {
                pauseTimer = pauseDuration;
            }
        }
        else
        {
            if (pauseTimer > 0.0f)
            {
                pauseTimer -= deltaTime;
                
                if (pauseTimer < 0.0f)
                {
                    pauseTimer = 0.0f;
                }
            }
        }

        // The countdown set by FailGame runs in real seconds. When it reaches 0 or below, FailGame
        // finishes the game with FINAL.
        if (gameState == GameState.GAMEOVERTRANSITION)
        {
            gameOverTransitionTime -= deltaTime;

            if (gameOverTransitionTime <= 0.0f)
            {
                FailGame(FailGameType.FINAL);
            }
        }
    }

    /// <summary>
    /// Draws the HUD only once its slide ratio is above 0: the pause sprite, the score, the
    /// best-score line, and either the strike icons or the TIMED clock. It also advances the strike
    /// icon animation states.
    /// </summary>
    void OnGUI()
    {
        if (scoreOffsetRatio > 0.0f)
        {
            float pauseSpriteRatio = Mathf.SmoothStep(0.0f, 1.0f, scoreOffsetRatio);
            
            // SmoothStep eases the slide. For example, with a 120-pixel offscreen amount and a
            // ratio of 0.5, SmoothStep gives 0.5 and the offset is 60 pixels.
            int scoreOffset = (int) ((1.0f - pauseSpriteRatio)*scoreSpriteOffscreenAmount);

            float strikeSpriteRatio = Mathf.SmoothStep(0.0f, 1.0f, strikeOffsetRatio);
            
            int strikeOffset = (int) ((1.0f - strikeSpriteRatio)*scoreSpriteOffscreenAmount);

            // The pause sprite and the best-score text move left by the offset, and the score text
            // sits just to the right of the pause sprite.
            uiManagerScript.DrawSpriteWithTime(pauseSpriteIndex, pauseTimer, -scoreOffset, 0, UIManagerScript.AlignmentHorizontal.LEFT, UIManagerScript.AlignmentVertical.TOP);
            
            int scoreFontIndex = fontScoreIndex;
            
            // An active multiplier switches the score to the second font. In the last 2 seconds it
            // flashes instead.
            if (scoreMultiplier > 1)
            {
                if (scoreMultiplierTimer > 2.0f)
                {
                    scoreFontIndex = fontScore2Index;
                }
                else
                {
                    // This alternates every 150 ms. For example, 1.2 s gives 1200 % 300 = 0
                    // (normal font), and 1.4 s gives 200 (second font).
                    if ((scoreMultiplierTimer*1000) % 300 > 150)
                    {
                        scoreFontIndex = fontScore2Index;
                    }
                }
            }
            
            uiManagerScript.DrawText(score.ToString(), scoreFontIndex, pauseFrameWidth-scoreOffset, 0, UIManagerScript.AlignmentHorizontal.LEFT, UIManagerScript.AlignmentVertical.TOP);
            
            // The best-score line sits below the pause sprite, with a gap of 30% of its own font
            // height.
            int heightOffset = pauseHeight + (int) (fontBestHeight * 0.3f);
            
            uiManagerScript.DrawText(bestScoreText, fontBestIndex, -scoreOffset, heightOffset, UIManagerScript.AlignmentHorizontal.LEFT, UIManagerScript.AlignmentVertical.TOP);
            
            if (gameType == GameType.STANDARD)
            {
                
                // Draws each strike icon and moves its state on. Icon 0 is leftmost and the last
                // icon touches the right edge.
                for (int i=0; i<maximumStrikes; i++)
                {
                    int strikeChapterIndex = strikeChapterIndexNoStrike;
                    
                    // For example, with 3 strikes, icon 0 sits two frame widths in from the right
                    // edge and icon 2 sits at the edge.
                    int positionOffset = (maximumStrikes - i - 1) * strikeFrameWidth;
                    
                    // An icon starts adding when the strike count passes its index, and starts
                    // removing when a bonus drops the count back to its index or below. Each new
                    // chapter restarts the icon's clock.
                    switch (strikeState[i])
                    {
                    case StrikeState.NOSTRIKE:
                    {
                        if (strikes > i)
                        {
                            strikeState[i] = StrikeState.ADDINGSTRIKE;
                            strikeChapterIndex = strikeChapterIndexAddStrike;
                            strikeTime[i] = 0.0f;
                        }
                        break;
                    }

                    case StrikeState.ADDINGSTRIKE:
                    {
                        strikeChapterIndex = strikeChapterIndexAddStrike;
                        break;
                    }

                    case StrikeState.REMOVINGSTRIKE:
                    {
                        strikeChapterIndex = strikeChapterIndexRemoveStrike;
                        break;
                    }

                    case StrikeState.STRIKE:
                    {
                        if (strikes <= i)
                        {
                            strikeState[i] = StrikeState.REMOVINGSTRIKE;
                            strikeChapterIndex = strikeChapterIndexRemoveStrike;
                            strikeTime[i] = 0.0f;
                        }
                        else
                        {
                            strikeChapterIndex = strikeChapterIndexStrike;
                        }

                        break;
                    }
                    }
                    
                    // Right-aligned at the screen edge. Adding strikeOffset pushes the icons off
                    // to the right while the strike HUD is hidden.
                    bool animationEnded = uiManagerScript.DrawSprite(strikeSpriteIndex, strikeChapterIndex,
                                                                     Screen.width-positionOffset+strikeOffset, 0, strikeTime[i],
                                                                     false, UIManagerScript.AlignmentHorizontal.RIGHT,
                                                                     UIManagerScript.AlignmentVertical.TOP);
                    
                    // An add animation that has finished settles in STRIKE, and a finished remove
                    // animation settles in NOSTRIKE.
                    if (animationEnded)
                    {
                        if (strikeChapterIndex == strikeChapterIndexAddStrike)
                        {
                            strikeState[i] = StrikeState.STRIKE;
                        }
                        else if (strikeChapterIndex == strikeChapterIndexRemoveStrike)
                        {
                            strikeState[i] = StrikeState.NOSTRIKE;
                        }
                    }
                }
            }
            else if (gameType == GameType.TIMED)
            {
                // The cast drops the fraction, so 9.7 seconds shows as 9. The clock slides out to
                // the right with the score offset.
                int time = (int) (gameTime);

                uiManagerScript.DrawText(time.ToString(), fontScoreIndex, Screen.width+scoreOffset, heightOffset, UIManagerScript.AlignmentHorizontal.RIGHT, UIManagerScript.AlignmentVertical.TOP);
            }
        }
    }
}
