/*
 * Controls one launched, sliceable object from launch to removal. Start hides the chunk templates,
 * stops the slice effect's emitters and saves the starting probability, which CheckActiveDate then
 * restores or zeroes, so Start must run before CheckActiveDate. Dispatch sets a flag that the next
 * Update turns into a launch sound and the first delayed ground check. Slice reports to the game
 * manager, plays the effect and a sound, then either spawns two flying chunk copies and destroys
 * this object or only disables its collider. Update checks for a drop below
 * DispatcherScript.groundHeight every groundHitDelay seconds, reports it once and destroys the
 * object after destroyDelay.
 */
using UnityEngine;

public class FodderScript : MonoBehaviour
{
    public int									level;
    /// <summary>
    /// Seconds between finding the object below ground and destroying it.
    /// </summary>
    private float 								destroyDelay = 0.5f;
    /// <summary>
    /// Seconds between ground checks; it is also the wait before the first check after launch.
    /// </summary>
    private float 								groundHitDelay = 0.25f;

    public Transform							chunk1;
    public Transform							chunk2;
    public Transform							effectSlice;			
    public float								velocityOffsetMinium = 1f;
    public float								velocityOffsetMaximum = 3f;
    /// <summary>
    /// CheckActiveDate resets this from initialProbability and sets it to 0 outside the date
    /// window.
    /// </summary>
    public int									probability = 100;
    /// <summary>
    /// Read as two digits of month, two of day, then four of year or the literal YYYY; an empty
    /// string skips the check, and any other value must have at least eight characters.
    /// </summary>
    public string								dateActivated;
    public string								dateDeactivated;
    public bool									orientChunksToSlice = true;
    public float								angularVelocityRange = 2f;
    public float								perpendicularChunkOffset = 0.5f;
    public DispatcherScript.FodderType			type;					// the type of fodder
    public DispatcherScript.FodderSubType		subType;
    
    public AudioClip							customSliceSound;		// Optional custom audio played when sliced
    public AudioClip							customLaunchSound;		// Optional custom audio played when launched

	public GameObject							gameManager;			// needs to be set to 'GameManager' prefab
	public GameObject							appManager;			// needs to be set to 'AppManager' prefab
    private GameManagerScript					gameManagerScript;
    private AppManagerScript					appManagerScript;
    /// <summary>
    /// Set by Dispatch and cleared by the next Update after it plays the launch sound.
    /// </summary>
    private bool								dispatched = false;
    /// <summary>
    /// Both chunks get this fixed Z velocity, and velocityYFodderChunk is added to their Y
    /// velocity.
    /// </summary>
    private float								velocityZFodderChunk = 1.5f;
    private float								velocityYFodderChunk = -1.5f;
    private int									initialProbability;
    /// <summary>
    /// Makes sure a ground hit is reported at most once, and never after RemoveFromGame.
    /// </summary>
    private bool								removedFromGame = false;
    /// <summary>
    /// A positive value means destruction is pending; while it counts down, ground checks stop.
    /// </summary>
    private float								destroyTimer = 0f;
    private float								groundHitTimer = 0f;
    /// <summary>
    /// Stops a second Slice from acting, because Destroy only takes effect at the end of the frame.
    /// </summary>
    private bool								destroyed = false;
    
	// Called on Initialization
    void Start ()
    {
		gameManagerScript = gameManager.GetComponent<GameManagerScript>();
		appManagerScript
 			= appManager.GetComponent<AppManagerScript>();
        if (chunk1) {
            // Instantiate copies this inactive, hidden state, so Slice must activate and show each
            // clone.
            chunk1.gameObject.active = false;
            SetVisibility(chunk1.gameObject,false);
        }
        if (chunk2) {
            chunk2.gameObject.active = false;
            SetVisibility(chunk2.gameObject,false);
        }
        // Only the copies made by PlayEffect emit particles; the template stays silent.
        DisableEffect(effectSlice);
        Animation anim = gameObject.GetComponent<Animation>();
        if (anim) {anim.wrapMode = WrapMode.Loop;}
        initialProbability = probability;
    }
    
    public void CheckActiveDate()
    {
        // Resetting first means a zero from an earlier call does not last once the date window is
        // open.
        probability = initialProbability;
        if (dateActivated.Length > 0) {
            int month = int.Parse(dateActivated.Substring(0,2));
            int day = int.Parse(dateActivated.Substring(2,2));
            string sYear = dateActivated.Substring(4,4);
            // YYYY uses the current year, so the window repeats every year.
            int year = sYear.Equals("YYYY") ? System.DateTime.Now.Year : int.Parse(sYear);
            System.DateTime activeDate = new System.DateTime(year,month,day);
            // The activation date is midnight, so the object counts as active from the start of
            // that day.
            if (System.DateTime.Compare(System.DateTime.Now,activeDate) < 0) {
                probability = 0;
                Debug.Log("Prior to activation date (" + gameObject.name + ")");
                return;
            }
        }
        if (dateDeactivated.Length > 0) {
            int month = int.Parse(dateDeactivated.Substring(0,2));
            int day = int.Parse(dateDeactivated.Substring(2,2));
            string sYear = dateDeactivated.Substring(4,4);
            int year = sYear.Equals("YYYY") ? System.DateTime.Now.Year : int.Parse(sYear);
            System.DateTime deactiveDate = new System.DateTime(year,month,day);
            // The deactivation day is inclusive: from its midnight on, probability is 0.
            if (System.DateTime.Compare(System.DateTime.Now,deactiveDate) >= 0) {
                probability = 0;
                Debug.Log("Reached deactivation date (" + gameObject.name + ")");
                return;
            }
        }
    }
    
    private void SetVisibility(GameObject go, bool vis)
    {
        // GetComponentsInChildren includes the object itself, so its own renderers are toggled
        // too.
        Transform[] transforms = go.GetComponentsInChildren<Transform>();
        foreach (Transform t in transforms) {
            if (t.gameObject.GetComponent<MeshRenderer>()) {
                t.gameObject.GetComponent<MeshRenderer>().enabled = vis;
            }
            if (t.gameObject.GetComponent<SkinnedMeshRenderer>()) {
                t.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = vis;
            }
        }
    }
    
    public void Dispatch()
    {
        // The actual launch work happens in Update, so this only sets the flag.
        dispatched = true;
    }
    
    public void Slice(float angle, int fingerID)
    {
        if (destroyed) return;
        gameManagerScript.RegisterSlice(type,subType,fingerID,gameObject.transform.position);
        PlayEffect(effectSlice,gameObject.transform.position,angle);
        if (customSliceSound) {
        	appManagerScript.PlayAudioClip(customSliceSound);
        } else {
            // Random.Range with ints excludes the upper bound (0..99): 66 of 100 values play FART,
            // half of those also play APOLOGY (about 33% overall), and the other 34 play CUT.
            int rand = Random.Range(0,100);
            if (rand < 66) {
				appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.FART);
                rand = Random.Range(0,100);
                if (rand < 50) {
					appManagerScript.PlaySoundBite(SoundPlayerScript.SoundType.APOLOGY, 0, 0.5f);
                }
            } else {
				appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.CUT);
            }
        }
        if (chunk1 && chunk2) {
            // These locals hide the fields; this.chunk1 and this.chunk2 are the templates being
            // copied.
            Transform chunk1 = (Transform)Instantiate(this.chunk1);
            Transform chunk2 = (Transform)Instantiate(this.chunk2);
            // (x, y) = (cos a, -sin a) is a unit vector. For angle 90, x is 0 and y is -1, so
            // chunk1 goes to +perpendicularChunkOffset in Y, chunk2 to -offset, and both get a
            // rotation of 0 degrees.
            float a = angle * Mathf.Deg2Rad;
            float x = Mathf.Cos(-a);
            float y = Mathf.Sin(-a);
            if (orientChunksToSlice) {
                chunk1.rotation = Quaternion.AngleAxis(90f - angle,Vector3.forward);
                chunk2.rotation = Quaternion.AngleAxis(90f - angle,Vector3.forward);
                // Half the time both chunks are turned by the same extra rotation, so they do not
                // always face the same way.
                if(Random.Range(0,2) == 0) {
                    chunk1.transform.Rotate(180,0,180);
                    chunk2.transform.Rotate(180,0,180);
                }
                Vector3 chunkPosition;
                chunkPosition.x = gameObject.transform.position.x - (x * perpendicularChunkOffset);
                chunkPosition.y = gameObject.transform.position.y - (y * perpendicularChunkOffset);
                chunkPosition.z = gameObject.transform.position.z;
                chunk1.position = chunkPosition;
                chunkPosition.x = gameObject.transform.position.x + (x * perpendicularChunkOffset);
                chunkPosition.y = gameObject.transform.position.y + (y * perpendicularChunkOffset);
                chunkPosition.z = gameObject.transform.position.z;
                chunk2.position = chunkPosition;
            } else {
                chunk1.position = gameObject.transform.position;
                chunk2.position = gameObject.transform.position;
                chunk1.rotation = gameObject.transform.rotation;
                chunk2.rotation = gameObject.transform.rotation;
            }
            Vector3 velocity;
            // Each chunk starts from the parent's velocity and moves away along the same axis in
            // opposite directions, each with its own random speed in [velocityOffsetMinium,
            // velocityOffsetMaximum]. The fixed Y and Z terms are then added.
            float offset = Random.Range(velocityOffsetMinium, velocityOffsetMaximum);
            velocity.x = gameObject.rigidbody.velocity.x - (x * offset);
            velocity.y = (gameObject.rigidbody.velocity.y - (y * offset)) + velocityYFodderChunk;
            velocity.z = velocityZFodderChunk;
            chunk1.rigidbody.velocity = velocity;
            offset = Random.Range(velocityOffsetMinium, velocityOffsetMaximum);
            velocity.x = gameObject.rigidbody.velocity.x + (x * offset);
            velocity.y = (gameObject.rigidbody.velocity.y + (y * offset)) + velocityYFodderChunk;
            velocity.z = velocityZFodderChunk;
            chunk2.rigidbody.velocity = velocity;
            Vector3 angularVelocity;
            angularVelocity.x = Random.Range(-angularVelocityRange, angularVelocityRange);
            angularVelocity.y = Random.Range(-angularVelocityRange, angularVelocityRange);
            angularVelocity.z = Random.Range(-angularVelocityRange, angularVelocityRange);
            chunk1.rigidbody.angularVelocity = angularVelocity;
            angularVelocity.x = Random.Range(-angularVelocityRange, angularVelocityRange);
            angularVelocity.y = Random.Range(-angularVelocityRange, angularVelocityRange);
            angularVelocity.z = Random.Range(-angularVelocityRange, angularVelocityRange);
            chunk2.rigidbody.angularVelocity = angularVelocity;
            // The clones were copied inactive, so they must be activated and shown before they can
            // move or be seen.
            chunk1.gameObject.active = true;
            chunk2.gameObject.active = true;
            SetVisibility(chunk1.gameObject,true);
            SetVisibility(chunk2.gameObject,true);
            FodderChunkScript chunk1Script = chunk1.GetComponent<FodderChunkScript>();
            FodderChunkScript chunk2Script = chunk2.GetComponent<FodderChunkScript>();
            // Both chunk templates must carry FodderChunkScript, or these calls throw.
            chunk1Script.Dispatch();
            chunk2Script.Dispatch();
            destroyed = true;
            Destroy(gameObject);
        } else {
            // Without chunks the object stays in play, so Update still handles its ground hit and
            // destruction.
            gameObject.collider.enabled = false;
        }
    }
    
    private void DisableEffect(Transform effect)
    {
        // Only the root and its direct children are handled, not deeper descendants.
        if (effect) {
            ParticleEmitter emitter = effect.GetComponent<ParticleEmitter>();
            if (emitter) {
                emitter.emit = false;
            }
            for (int i = 0; i < effect.childCount; i++) {
                emitter = effect.GetChild(i).gameObject.GetComponent<ParticleEmitter>();
                if (emitter) {
                    emitter.emit = false;
                }
            }
        }
    }
    
    private void PlayEffect(Transform effect, Vector3 position, float angle)
    {
        if (effect) {
            // The effect runs on a copy at the slice position, and autodestruct lets the copy
            // remove itself when its particles end.
            Transform effectInstance = (Transform)Instantiate(effect);
            effectInstance.position = position;
            ParticleEmitter emitter = effectInstance.GetComponent<ParticleEmitter>();
            ParticleAnimator animator = effectInstance.GetComponent<ParticleAnimator>();
            if (emitter) {
                emitter.emit = true;
            }
            if (animator) {
                animator.autodestruct = true;
            }
            for (int i = 0; i < effectInstance.childCount; i++) {
                GameObject childEffect = effectInstance.GetChild(i).gameObject;
                emitter = childEffect.GetComponent<ParticleEmitter>();
                animator = childEffect.GetComponent<ParticleAnimator>();
                if (emitter) {
                    emitter.emit = true;
                }
                if (animator) {
                    animator.autodestruct = true;
                }
            }
        }
    }
    
    public void RemoveFromGame()
    {
        removedFromGame = true;
    }
    
    void Update () {
        // Dividing by timeScale turns scaled frame time back into real time, so the timers run at
        // the same real speed under slow motion.
        float deltaTime = Time.deltaTime / Time.timeScale;
        if (dispatched) {
			if (customLaunchSound) {
				appManagerScript.PlayAudioClip(customLaunchSound);
			} else {
				appManagerScript.PlaySoundEvent(SoundPlayerScript.SoundType.LAUNCH);
			}
            // Delays the first ground check by groundHitDelay after launch.
            groundHitTimer = groundHitDelay;
            dispatched = false;
        }
        if (destroyTimer > 0f) {
            destroyTimer -= deltaTime;
            if (destroyTimer <= 0f) {
                // Once destroyTimer is set, only this countdown runs until the object is
                // destroyed.
                Destroy(gameObject);
            }
        } else {
            groundHitTimer -= deltaTime;
            if (groundHitTimer <= 0f) {
                // A sleeping rigidbody skips the check, but the timer still resets below.
                if (!gameObject.rigidbody.IsSleeping()) {
                    if (gameObject.transform.position.y < DispatcherScript.groundHeight) {
                        if (!removedFromGame) {
                            gameManagerScript.RegisterGroundHit(type);
                            removedFromGame = true;
                        }
                        // Destruction is scheduled even when the hit was not reported, such as
                        // after RemoveFromGame.
                        destroyTimer = destroyDelay;
                    }
                }
                // Restarts the check interval whether or not the object was found below ground.
                groundHitTimer = groundHitDelay;
            }
        }
    }
}
