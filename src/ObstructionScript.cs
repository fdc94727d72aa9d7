using UnityEngine;

/// <summary>
/// An obstruction crosses from its side of the screen and leaves again; a peekaboo one turns back
/// half-way through its lifetime. Slicing it counts as a strike.
/// </summary>
public class ObstructionScript : MonoBehaviour {
	public enum ObstructionType {
		STANDARDLEFT, STANDARDRIGHT, STANDARDTOP, STANDARDBOTTOM,
		PEEKABOOLEFT, PEEKABOORIGHT, PEEKABOOTOP, PEEKABOOBOTTOM
	}

	public ObstructionType type;
	public float speed = 3.0f;
	public float lifetime = 6.0f;

	public GameObject gameManager;			// needs to be set to 'GameManager' prefab
	private GameManagerScript gameManagerScript;

	private Vector3 direction;
	private float timer;
	private bool moving;
	private bool turned;

	void Start () {
		gameManagerScript = gameManager.GetComponent<GameManagerScript>();
	}

	/// <summary>
	/// Tilts by angle degrees about z and sets off: an obstruction from the left moves toward +x,
	/// from the right toward -x, from the top toward -y and from the bottom toward +y.
	/// </summary>
	public void Dispatch (float angle) {
		transform.Rotate(0, 0, angle);

		switch (type) {
		case ObstructionType.STANDARDLEFT:
		case ObstructionType.PEEKABOOLEFT:
			direction = new Vector3(1, 0, 0);
			break;

		case ObstructionType.STANDARDRIGHT:
		case ObstructionType.PEEKABOORIGHT:
			direction = new Vector3(-1, 0, 0);
			break;

		case ObstructionType.STANDARDTOP:
		case ObstructionType.PEEKABOOTOP:
			direction = new Vector3(0, -1, 0);
			break;

		default:
			direction = new Vector3(0, 1, 0);
			break;
		}

		timer = 0;
		turned = false;
		moving = true;
	}

	public void Pause () {
		moving = false;
	}

	public void Resume () {
		moving = true;
	}

	public void Slice (float angle, int fingerID) {
		gameManagerScript.RegisterObstructionSlice(transform.position);
	}

	void Update () {
		if (moving) {
			timer += Time.deltaTime;

			// peekaboo obstructions head back the way they came
			if (type >= ObstructionType.PEEKABOOLEFT && !turned && timer >= lifetime / 2) {
				direction = -direction;
				turned = true;
			}

			transform.position = transform.position + direction * speed * Time.deltaTime;

			if (timer >= lifetime) {
				Destroy(gameObject);
			}
		}
	}
}
