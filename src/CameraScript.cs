/*
 * Moves the camera between fixed anchor transforms with an eased transition, and while in GAME
 * adds timed sway and shake oscillations on top. SetState records the current pose as the start
 * and the anchor for the new state as the target. Update then advances the transition each frame.
 * The sway and shake offsets are measured from that same target pose, so all three effects share
 * finalPosition and finalRotation. Renderer visibility of the menu and game geometry is switched
 * at chosen points in the transitions.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {
	/// <summary>
	/// UNINITIALIZED is the field default, so the first SetState from Start always counts as a
	/// change. PAUSE has no anchor, so a transition to it keeps the current pose.
	/// </summary>
	public enum CameraState {UNINITIALIZED=0, MENU=1, GAME=2, GAMEOVER=3, PAUSE=4, OPTIONS=5, HELP=6, ABOUT=7};
	public Transform cameraMenu;
	public Transform cameraGame;
	public Transform cameraOptions;
	public Transform cameraHelp;
	public Transform cameraAbout;
	public Transform mainMenuGeometry;
	public Transform gameGeometry;
	public float standardDuration = 1.0f;
	
	private CameraState state;
	private CameraState previousState;
	
	private Vector3 initialPosition;
	private Vector3 finalPosition;
	private Quaternion initialRotation;
	private Quaternion finalRotation;
	
	private float time;
	private float duration;
	
	private float swayDuration;
	private float swayTime;
	private Vector3 swayPosition;
	private Quaternion swayRotation;
	
	private float shakeDuration;
	private float shakeTime;
	private Vector3 shakePosition;
	private Quaternion shakeRotation;
	
	private float swayPositionAmplitude = 0.5f;
	private float swayRotationalAmplitude = 0.015f;
	private float shakePositionAmplitude = 0.25f;
	private float shakeRotationalAmplitude = 0.005f;
	
	// Use this for initialization
	void Start () {
		// A zero duration places the camera on the menu anchor at once instead of animating.
		SetState(CameraState.MENU, 0.0f);
		
		SetVisibility(gameGeometry.gameObject, false);
	}

	public void SetState(CameraState newState){
		SetState(newState, standardDuration);
	}

	public void SetState(CameraState newState, float transitionDuration) {
		// Asking for the state already active is ignored, so repeated calls do not restart the
		// transition.
		if (state != newState) {
			state = newState;

			duration = transitionDuration;
			
			// The start pose is wherever the camera is now, which may be partway through a
			// transition or a sway.
			initialPosition = this.gameObject.transform.position;
			initialRotation = this.gameObject.transform.rotation;
			// These are the defaults for states without an anchor (PAUSE, UNINITIALIZED), where
			// start and target are the same pose.
			finalPosition = initialPosition;
			finalRotation = initialRotation;
			
			time = 0.0f;
			
			if (state == CameraState.MENU) {	
				finalPosition = cameraMenu.transform.position;
				finalRotation = cameraMenu.transform.rotation;
			} else if (state == CameraState.GAME) {
				finalPosition = cameraGame.transform.position;
				finalRotation = cameraGame.transform.rotation;
			} else if (state == CameraState.GAMEOVER) {
				finalPosition = cameraGame.transform.position;
				finalRotation = cameraGame.transform.rotation;
				// Clears any pending sway or shake so that none of it resumes later.
				swayDuration = 0.0f;
				swayTime = 0.0f;
				shakeDuration = 0.0f;
				shakeTime = 0.0f;
			} else if (state == CameraState.OPTIONS) {
				finalPosition = cameraOptions.transform.position;
				finalRotation = cameraOptions.transform.rotation;
			} else if (state == CameraState.HELP) {
				finalPosition = cameraHelp.transform.position;
				finalRotation = cameraHelp.transform.rotation;
			} else if (state == CameraState.ABOUT) {
				finalPosition = cameraAbout.transform.position;
				finalRotation = cameraAbout.transform.rotation;
			}
			
			// Snaps immediately, and Update skips interpolation because duration is not above
			// zero. A negative duration neither snaps nor interpolates.
			if (duration == 0.0f) {
				this.gameObject.transform.position = finalPosition;
				this.gameObject.transform.rotation = finalRotation;
			}
		}
	}

	void SetVisibility(GameObject go, bool vis) {
		// The result includes the root itself. Only renderers are toggled, so colliders and
		// scripts stay active.
		Transform[] transforms = go.GetComponentsInChildren<Transform>();	
		foreach (Transform child in transforms) {
			if (child.gameObject.GetComponent<MeshRenderer>()) {
				child.gameObject.GetComponent<MeshRenderer>().enabled = vis;
			}
			if (child.gameObject.GetComponent<SkinnedMeshRenderer>()) {
				child.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = vis;
			}
		}
	}
	
	/// <summary>
	/// Has a visible effect only while the state is GAME. Calling it again restarts from zero.
	/// </summary>
	public void Sway(float duration) {
		swayDuration = duration;
		swayTime = 0.0f;
	}
	
	public void Shake(float duration) {
		shakeDuration = duration;
		shakeTime = 0.0f;
	}
	
	void Update () {	
		// Dividing by timeScale turns the delta back into real time, so camera motion ignores game
		// slow-down.
		float dt = Time.deltaTime / Time.timeScale;
		
		// sway-only for game now
		if (state == CameraState.GAME) {
			if (swayDuration > 0.0f) {
				swayTime += dt;

				if (swayTime >= swayDuration) {
					swayPosition = finalPosition;
					swayDuration = 0.0f;
					swayTime = 0.0f;
				} else {
					float amplitudeFactor;
					float percentEllapsed = swayTime / swayDuration;
					amplitudeFactor = 1.0f;
					// The envelope ramps from 0 to 1 over the first 20%, holds, then falls over
					// the last 20%. For example, at 0.9 the factor is 1 - 0.1/0.2 = 0.5.
					if (percentEllapsed < 0.2f) {
						amplitudeFactor = percentEllapsed / 0.2f;
					} else if (percentEllapsed > 0.8f) {
						amplitudeFactor = 1.0f - (percentEllapsed-0.8f) / 0.2f;
					}
					
					// Produces 3, 4 and 2 full sine cycles over the sway, which drive x, rotation
					// x and rotation y.
					float offset0 = Mathf.Sin(percentEllapsed*Mathf.PI*2.0f*3.0f) * amplitudeFactor;
					float offset1 = Mathf.Sin(percentEllapsed*Mathf.PI*2.0f*4.0f) * amplitudeFactor;
					float offset2 = Mathf.Sin(percentEllapsed*Mathf.PI*2.0f*2.0f) * amplitudeFactor;
					swayPosition.x = finalPosition.x + offset0 * swayPositionAmplitude;
					swayPosition.y = finalPosition.y;
					swayPosition.z = finalPosition.z;
					this.gameObject.transform.position = swayPosition;
					
					swayRotation = finalRotation;
					// Offsets are added straight to the raw quaternion components rather than
					// composed as a rotation.
					swayRotation.x = finalRotation.x + offset1 * swayRotationalAmplitude;
					swayRotation.y = finalRotation.y + offset2 * swayRotationalAmplitude;
					swayRotation.z = finalRotation.z + offset0 * swayRotationalAmplitude;
					this.gameObject.transform.rotation = swayRotation;
				}
			}
			
			// Runs after the sway and writes the transform from the same base pose, so when both
			// are active the shake overwrites the sway.
			if (shakeDuration > 0.0f) {
				shakeTime += dt;
				
				if (shakeTime >= shakeDuration) {
					shakePosition = finalPosition;
					shakeDuration = 0.0f;
					shakeTime = 0.0f;
				} else {
					float amplitudeFactor;
					float percentEllapsed = shakeTime / shakeDuration;
					amplitudeFactor = 1.0f;
					if (percentEllapsed < 0.2f) {
						amplitudeFactor = percentEllapsed / 0.2f;
					} else if (percentEllapsed > 0.8f) {
						amplitudeFactor = 1.0f - (percentEllapsed-0.8f) / 0.2f;
					}
					
					float offset0 = Mathf.Sin(percentEllapsed*Mathf.PI*2.0f*15.0f) * amplitudeFactor;
					float offset1 = Mathf.Sin(percentEllapsed*Mathf.PI*2.0f*10.0f) * amplitudeFactor;
					shakePosition.x = finalPosition.x + offset0 * shakePositionAmplitude;
					shakePosition.y = finalPosition.y + offset1 * shakePositionAmplitude;
					shakePosition.z = finalPosition.z;
					this.gameObject.transform.position = shakePosition;
					
					shakeRotation = finalRotation;
					shakeRotation.x = finalRotation.x + offset0 * shakeRotationalAmplitude;
					shakeRotation.y = finalRotation.y + offset1 * shakeRotationalAmplitude;
					shakeRotation.z = finalRotation.z + offset0 * shakeRotationalAmplitude;
					this.gameObject.transform.rotation = shakeRotation;
				}
			}
		} else if (state != CameraState.PAUSE) {
			// Outside GAME and PAUSE, a pending sway is dropped. A pending shake is not dropped
			// here.
			swayDuration = 0.0f;
			swayTime = 0.0f;
		}
		
		// linear interpolation between initial and final position/rotation over time
		float percent = 0.0f;
		// Runs after sway and shake, so during a transition it overwrites them.
		if (duration > 0.0f) {
			time += dt;
			percent = time / duration;
			// Setting duration to zero ends the transition. For example, with duration 1 and time
			// 1.02, percent is clamped to 1.
			if (percent > 1.0f) {
				percent = 1.0f;
				duration = 0.0f;
			}
			
			// use a sinusoidal interpolation to smooth starts/stops
			float sinePercent = Mathf.Sin(percent * Mathf.PI / 2.0f);

			this.gameObject.transform.position = Vector3.Lerp(initialPosition, finalPosition, sinePercent);
			this.gameObject.transform.rotation = Quaternion.Lerp(initialRotation, finalRotation, sinePercent);
			
			if (state == CameraState.GAME) {
				// Geometry is swapped only on the frame the move into GAME completes.
				if (percent == 1.0f) {
					SetVisibility(mainMenuGeometry.gameObject, false);
					SetVisibility(gameGeometry.gameObject, true);
				}
			} else if (state == CameraState.MENU) {
				// Since previousState holds the state from the last frame, this fires on the first
				// frame of a return to the menu.
				if (previousState == CameraState.GAME || previousState == CameraState.PAUSE || previousState == CameraState.GAMEOVER) {
					SetVisibility(mainMenuGeometry.gameObject, true);
					SetVisibility(gameGeometry.gameObject, false);
				}
			}
		}
		
		previousState = state;
	}
}
