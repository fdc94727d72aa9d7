/*
 * Governs one sliced chunk of fodder, which has its collider off for its first moments and may
 * float before falling. Dispatch, called after launch, can switch the chunk into an anti-gravity
 * mode that cuts its velocity and turns off gravity; Update then ramps it back to full motion.
 * Slice reports the hit to the game manager, plays a cloned particle effect and destroys the
 * chunk, and Update destroys it once it falls below DispatcherScript.groundHeight.
 */
using UnityEngine;

public class FodderChunkScript : MonoBehaviour {

	public bool antiGravity;
	
	public Transform effectSlice;

	public GameObject gameManager;
	public GameObject appManager;
	
	/// <summary>
	/// Timers use deltaTime divided by timeScale, so these delays are measured in real seconds even
	/// during slow motion.
	/// </summary>
	private float colliderDelay=0.5f;
	private float antiGravityDelay=1.0f;
	private float transitionDuration=0.5f;
	private float finalSlowndownFactor=0.75f;
	private float antiGravitySlowndownFactor=0.125f;
	
	private Vector3 finalVelocity;
	private Vector3 reducedVelocity;
	private Vector3 transitionVelocity;
	
	private GameManagerScript gameManagerScript;
	
	private float timer;



	void Start () {
		gameManagerScript=(GameManagerScript)gameManager.GetComponent(typeof(GameManagerScript));

		if (gameObject.collider) {
			gameObject.collider.enabled=false;
		}
		
		// The referenced effect's emitters, on the root and its direct children, are silenced so
		// the original never emits; PlayEffect emits only from clones.
		DisableEffect(effectSlice);
	}

	public void Dispatch () {
		// The chunk keeps 0.75 of its launch velocity as the target and starts at an eighth of
		// that; for example, (4,8,0) gives a target of (3,6,0) and a start of (0.375,0.75,0).
		if (antiGravity) {
			finalVelocity=gameObject.rigidbody.velocity;
			finalVelocity.x*=finalSlowndownFactor;
			finalVelocity.y*=finalSlowndownFactor;
			finalVelocity.z*=finalSlowndownFactor;
			reducedVelocity.x=finalVelocity.x*antiGravitySlowndownFactor;
			reducedVelocity.y=finalVelocity.y*antiGravitySlowndownFactor;
			reducedVelocity.z=finalVelocity.z*antiGravitySlowndownFactor;
			gameObject.rigidbody.velocity=reducedVelocity;
			gameObject.rigidbody.useGravity=false;
		}
	}
	
	public void Slice (float angle, int fingerID) {
		gameManagerScript.RegisterChunkSlice(gameObject.transform.position);

		PlayEffect(effectSlice, gameObject.transform.position);

		Destroy(gameObject);
	}

	private void DisableEffect (Transform effect) {
		if (effect) {
			ParticleEmitter particleEmitter=(ParticleEmitter)effect.GetComponent(typeof(ParticleEmitter));
			if (particleEmitter) {
				particleEmitter.emit=false;
			}
			
			for (int i1=0; i1<effect.childCount; i1++){
				particleEmitter=(ParticleEmitter)effect.GetChild(i1).gameObject.GetComponent(typeof(ParticleEmitter));
				if (particleEmitter) {
					particleEmitter.emit=false;
				}
			}			
		}
	}

	/// <summary>
	/// The clone has emission and autodestruct turned on for its root and direct children, so it is
	/// removed once its particles are gone.
	/// </summary>
	private void PlayEffect (Transform effect, Vector3 position) {
		if (effect) {
			Transform newEffect=(Transform)Instantiate(effect);
			newEffect.position=position;
			
			ParticleEmitter particleEmitter=(ParticleEmitter)newEffect.GetComponent(typeof(ParticleEmitter));
			ParticleAnimator particleAnimator=(ParticleAnimator)newEffect.GetComponent(typeof(ParticleAnimator));
			
			if (particleEmitter) {
				particleEmitter.emit=true;
			}
			if (particleAnimator) {
				particleAnimator.autodestruct=true;
			}
			
			for (int i1=0; i1<newEffect.childCount; i1++){
				GameObject go=newEffect.GetChild(i1).gameObject;
				
				particleEmitter=(ParticleEmitter)go.GetComponent(typeof(ParticleEmitter));
				particleAnimator=(ParticleAnimator)go.GetComponent(typeof(ParticleAnimator));
				
				if (particleEmitter) {
					particleEmitter.emit=true;
				}
				if (particleAnimator) {
					particleAnimator.autodestruct=true;
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {

		float deltaTime=Time.deltaTime/Time.timeScale;

		// While the rigidbody sleeps, the timer, the anti-gravity ramp and the ground check are
		// all halted.
		if (!gameObject.rigidbody.IsSleeping()) {
			timer+=deltaTime;
			if (timer>colliderDelay) {
				if (gameObject.collider) {
						gameObject.collider.enabled=true;
				}
			}
			if (antiGravity) {
			
			
				if (timer>antiGravityDelay) {
					// After the 1 second delay, the velocity is blended linearly over 0.5 seconds;
					// with the example above, at timer 1.25 the blend is 0.5, giving
					// (1.6875,3.375,0). The blend overwrites the velocity every frame until it
					// reaches 1, which then clears antiGravity.
					float transition=(timer-antiGravityDelay)/transitionDuration;
					if (transition>1) {
						transition=1;
						antiGravity=false;
					}
				
					transitionVelocity.x=reducedVelocity.x+(finalVelocity.x-reducedVelocity.x)*transition;
					transitionVelocity.y=reducedVelocity.y+(finalVelocity.y-reducedVelocity.y)*transition;
					transitionVelocity.z=reducedVelocity.z+(finalVelocity.z-reducedVelocity.z)*transition;
					gameObject.rigidbody.velocity=transitionVelocity;
					gameObject.rigidbody.useGravity=true;
				}
			}

			if (gameObject.transform.position.y<DispatcherScript.groundHeight) {
				Destroy(gameObject);
			}
		}
	}
}
