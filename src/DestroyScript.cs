using UnityEngine;

public class DestroyScript : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// An object starting with no children is removed on its first frame.
		if (this.gameObject.transform.childCount == 0) { // all children have been destroyed, so destroy the parent
			Destroy(this.gameObject);
		}
	}
}
