/*
 * Holds inspector-set velocity, angle and drag ranges, an obstruction angle and a node ID.
 */
using UnityEngine;

public class DispatchNodeScript : MonoBehaviour {
	public float velocityMinimum = 9.0f;
	public float velocityMaximum = 10.0f;
	public float dispatchAngleMinimum;
	public float dispatchAngleMaximum;
	public float dragMinimum;
	public float dragMaximum;
	public float obstructionAngle;
	public int nodeID;
}
