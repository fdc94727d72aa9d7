/*
 * Shows a one-line debug summary of the current game's stats in this object's GUIText. The first
 * Update only finds the text component and the GameManager and Dispatcher objects by name. Each
 * later Update, while the state is GAME or GAMEOVER, reads the level, elapsed time, combo and
 * slice counts and rewrites the text.
 */
using UnityEngine;

public class StatsScript : MonoBehaviour {
	bool initialized = false;
	GameObject gameManager;
	private GameManagerScript gameManagerScript;
	GameObject dispatcher;
	DispatcherScript dispatcherScript;
	private GUIText text;
	// Use this for initialization
	void Update () {
		// The lookups run lazily on the first frame instead of in Start, so nothing is shown until
		// the second frame.
		if (initialized != true) {
			text = gameObject.GetComponent<GUIText>();
			gameManager = GameObject.Find("GameManager");
			gameManagerScript = gameManager.GetComponent<GameManagerScript>();
			dispatcher = GameObject.Find("Dispatcher");
			dispatcherScript = dispatcher.GetComponent<DispatcherScript>();
			initialized = true;
		}else {
			GameManagerScript.GameState gameState = gameManagerScript.GetState ();
            // In any other state the text is left unchanged and keeps whatever it last showed.
            if (gameState == GameManagerScript.GameState.GAME || gameState == GameManagerScript.GameState.GAMEOVER) {
                int level = dispatcherScript.GetLevel();
                // The cast truncates toward zero, so 12.9 seconds shows as 12.
                int time = (int) gameManagerScript.GetElapsedTime();
                int numCombos = gameManagerScript.GetNumCombos();
                int bestCombo = gameManagerScript.GetBestComboSize();
                int fodderCount = gameManagerScript.GetFodderSliceCount();
                int slowMoCount = gameManagerScript.GetSlowMoSliceCount();
			    text.text = "Level=" + level.ToString() + " Time=" + time.ToString() + " Combos=" + numCombos.ToString() + " BestCombo=" + bestCombo.ToString()
			                + " Fodder=" + fodderCount.ToString()
			                + " SlowMo=" + slowMoCount.ToString();
            }
		}
	}
}
