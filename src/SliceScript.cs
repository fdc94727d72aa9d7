using UnityEngine;

/// <summary>
/// Slices whatever the pointer moves across during a round: the mouse held down as finger 0, or
/// each moving touch on the iPhone. Sits on the main camera.
/// </summary>
public class SliceScript : MonoBehaviour {
	private GameObject gameManager;
	private GameManagerScript gameManagerScript;
	private Vector3 lastMousePosition;

	void Start () {
		gameManager = GameObject.Find("GameManager");
		gameManagerScript = gameManager.GetComponent<GameManagerScript>();
	}

	void Update () {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Moved) {
					Slice(touch.position, touch.deltaPosition, touch.fingerId);
				}
			}
		} else {
			// the press itself does not move, so slicing starts on the frame after it
			if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0)) {
				Slice(Input.mousePosition, Input.mousePosition - lastMousePosition, 0);
			}
			lastMousePosition = Input.mousePosition;
		}
	}

	private void Slice (Vector2 position, Vector2 move, int fingerID) {
		if (!gameManagerScript.IsStateGame() || (move.x == 0 && move.y == 0)) {
			return;
		}

		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit)) {
			float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
			GameObject go = hit.collider.gameObject;

			FodderScript fodder = go.GetComponent<FodderScript>();
			FodderChunkScript chunk = go.GetComponent<FodderChunkScript>();
			ObstructionScript obstruction = go.GetComponent<ObstructionScript>();
			if (fodder) {
				fodder.Slice(angle, fingerID);
			} else if (chunk) {
				chunk.Slice(angle, fingerID);
			} else if (obstruction) {
				obstruction.Slice(angle, fingerID);
			}
		}
	}
}
