/*
 * Builds weighted tables of timed spawn waves from a text definition once at start, then spawns
 * flying fodder and obstructions from them frame by frame. Start parses the wave file into one
 * WaveLevelData per level, gathers the pooled fodder and obstruction templates under their group
 * transforms, and indexes the dispatch nodes. StartWave picks a variation of level 0 and activates
 * the dispatcher. From then on Update walks that variation's items in time order and clones a
 * template at the item's node; a TERMINATOR item moves play to the next level. Pause, Resume, Kill
 * and Reset act on every live object in the scene by layer, and groundHeight is a static value
 * shared with the chunk script.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;

public class DispatcherScript : MonoBehaviour {

	public enum FodderSubType{
		UNSPECIFIED = 0,
		BRIE,
		AMERICAN,
		PARMESAN,
		LIMBURGER,
		MUENSTER
	}

	/// <summary>
	/// Wave files name these types with letter codes that Start translates; OBSTRUCTION draws on
	/// the obstruction pool instead of the fodder pool, and a TERMINATOR item spawns nothing and
	/// ends the current wave.
	/// </summary>
	public enum FodderType {
		STANDARD = 0,
		SMALL,
		BOMB,
		SLOWMO,
		FRENZY,
		BONUS,
		MULTISLICE,
		OBSTRUCTION,
		TERMINATOR
	}

	/// <summary>
	/// Update spawns only in ACTIVE; Pause moves ACTIVE to PAUSED, Resume moves PAUSED back to
	/// ACTIVE, and Kill always ends in INACTIVE.
	/// </summary>
	private enum DispatcherState {
		INACTIVE = 0,
		ACTIVE,
		PAUSED
	}

	/// <summary>
	/// Holds every variation defined for one level; totalProbability is the sum of their weights
	/// and is the range a variation is drawn from.
	/// </summary>
	public class WaveLevelData {
		public WaveData[] waveData;
		public int numVariations;
		public int totalProbability;

		public WaveLevelData () {
		}
	}

	public class WaveData {
		public string name;
		public int level;
		public int probability;
		public int numItems;
		public ItemData[] itemData;

		public WaveData () {
		}
	}

	/// <summary>
	/// time is in seconds from the wave's start, node is a dispatch node ID, and subType is used
	/// only for OBSTRUCTION items, where it selects one of eight obstruction kinds (0 to 7).
	/// </summary>
	public class ItemData {
		public FodderType type;
		public int node;
		public float time;
		public int subType;

		public ItemData () {
		}
	}

	public Transform fodderGroup;
	public Transform fodderChunksGroup;
	public Transform obstructionGroup;

	public float angularVelocityRange=2f;
	public float fodderChunkVelocityZ=1.0f;
	/// <summary>
	/// Set from the dispatcher's own height in Start; chunks that fall below this value destroy
	/// themselves.
	/// </summary>
	public static float groundHeight=0;

	/// <summary>
	/// Successive spawns cycle through this many depth slots so that fodder launched from the same
	/// node does not overlap in z.
	/// </summary>
	public int NumZOffsetSlots=6;
	public float ZOffsetSlotSize=0.1f;

	// external references
	private GameObject gameManager;
	private GameManagerScript gameManagerScript;

	private DispatcherState dispatcherState;

	private int fodderCount;
	private Transform[] fodder;
	private FodderScript[] fodderScript;

	private int obstructionCount;
	private Transform[] obstruction;
	private ObstructionScript[] obstructionScript;

	// dispatch nodes
	private int dispatchNodesCount;
	private Transform[] dispatchNodes;
	private DispatchNodeScript[] dispatchNodesScript;

	// wave control
	private int maxLevel;
	private WaveLevelData[] waveLevelData;
	private int currentLevel;
	private int currentItem;
	private float waveTime;
	private int currentVariation;
	private int zoffsetCount;

	// pause/resume
	private Vector3[] tempVelocityBuffer;
	private Vector3[] tempAngularVelocityBuffer;

	// fodder dispatch
	private int[] tempFodder;
	/// <summary>
	/// Scratch arrays sized to the fodder pool, which is the most candidates a single dispatch can
	/// have; they are refilled on each fodder dispatch rather than allocated.
	/// </summary>
	private int[] tempCummulativeProbability;

	void Start () {
		// get external objects
		gameManager=GameObject.Find("GameManager");
		gameManagerScript=(GameManagerScript)gameManager.GetComponent(typeof(GameManagerScript));

		// load wave definitions;
		// start by picking which file to load
		string waveFileName="classic";

		// open file
		string targetFile = Application.dataPath+"/Resources/"+waveFileName+".txt";
		string engagements;
		// A wave file on disk under the data path takes precedence; otherwise the copy bundled as
		// a TextAsset resource is loaded.
		if (File.Exists(targetFile)) {
			StreamReader sr = new StreamReader(targetFile);
			engagements=sr.ReadToEnd();
			sr.Close();
		} else {
	        TextAsset wave = (TextAsset)Resources.Load(waveFileName);
			engagements=wave.text;
		}
		
		// Carriage returns are dropped, so a file with CRLF line endings splits into the same lines.
		string[] lines=engagements.Replace("\r", "").Split("\n"[0]);

	    // 2 lines per definition
		for (int i1=0; i1<lines.Length; i1+=2) {
			// empty string if an empty line
			if (lines[i1].Length>0) {
				string[] firstLine=lines[i1].Split(","[0]);
				// The first line of a definition is "name,level,probability"; this pass only
				// records the highest level so the per-level array can be sized. maxLevel starts
				// at 0, so the array always has at least one entry.
				int level=int.Parse(firstLine[1]);
				if (maxLevel<level) {
					maxLevel=level;
				}
			}
		}

		// one waveLevelData class for each level
		waveLevelData=new WaveLevelData[maxLevel+1];
		int numVariations;
		int level1;
		int waveLevelDataIndex1;
		// For every level from 0 to maxLevel, one pass counts its variations and a second pass
		// fills them; a level with no definitions gets an empty array and a zero total.
		for (level1=0; level1<=maxLevel; level1++) {
			// count how many completions there are for this level
			numVariations=0;
			
	    	for (int i1=0; i1<lines.Length; i1+=2) {
	    		if (lines[i1].Length>0) {
					string[] firstLine=lines[i1].Split(","[0]);
					// get the level of this completion
					int level2=int.Parse(firstLine[1]);
	    			if (level2==level1) {
						numVariations++;
					} else if (level2>level1) {
						// The scan stops at the first definition of a higher level, so definitions
						// must be listed in ascending level order; a definition of this level that
						// comes after a higher one is not counted.
						break;
					}
				}
			}

			// create waveLevelData
			waveLevelData[level1]=new WaveLevelData();
			waveLevelData[level1].numVariations=numVariations;
			waveLevelData[level1].totalProbability=0;
			waveLevelData[level1].waveData=new WaveData[numVariations];

			// load the completions for that level			
			waveLevelDataIndex1=0;
	    	for (int i1=0; i1<lines.Length; i1+=2) {
	    		if (lines[i1].Length>0) {
					string[] firstLine=lines[i1].Split(","[0]);
					// get the level of this completion
					int level2=int.Parse(firstLine[1]);
	    			if (level2==level1) {
						waveLevelData[level1].waveData[waveLevelDataIndex1]=new WaveData();
						waveLevelData[level1].waveData[waveLevelDataIndex1].name=firstLine[0];
						waveLevelData[level1].waveData[waveLevelDataIndex1].level=level1;
						waveLevelData[level1].waveData[waveLevelDataIndex1].probability=int.Parse(firstLine[2]);
						waveLevelData[level1].totalProbability+=waveLevelData[level1].waveData[waveLevelDataIndex1].probability;

						// The line after each header lists the wave's items, separated by commas,
						// and each comma-separated field becomes one item.
						string[] secondLine=lines[i1+1].Split(","[0]);
						waveLevelData[level1].waveData[waveLevelDataIndex1].numItems=secondLine.Length;
						waveLevelData[level1].waveData[waveLevelDataIndex1].itemData=new ItemData[secondLine.Length];
						
						for (int i2=0; i2<secondLine.Length; i2++) {
							// Each item is "code|node|milliseconds"; for example "R|2|1500"
							// becomes a STANDARD item at node 2 that is due 1.5 seconds into the
							// wave.
							string[] thirdLine=secondLine[i2].Split("|"[0]);
							waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2]=new ItemData();
							waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=0;
							// A code that matches none of these branches leaves type at the enum
							// default, which is STANDARD.
							if (thirdLine[0]=="R") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.STANDARD;
							} else if (thirdLine[0]=="S") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.SMALL;
							} else if (thirdLine[0]=="B") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.BOMB;
							} else if (thirdLine[0]=="T") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.SLOWMO;
							} else if (thirdLine[0]=="F") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.FRENZY;
							} else if (thirdLine[0]=="G") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.BONUS;
							} else if (thirdLine[0]=="M") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.MULTISLICE;

							} else if (thirdLine[0]=="OSL") {
								// The O codes all select OBSTRUCTION and differ only in subType:
								// the four OS codes give 0 to 3 and the four OP codes give 4 to 7,
								// which Dispatch maps to the standard and peekaboo obstruction
								// kinds.
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=0;
							} else if (thirdLine[0]=="OSR") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=1;
							} else if (thirdLine[0]=="OST") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=2;
							} else if (thirdLine[0]=="OSB") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=3;

							} else if (thirdLine[0]=="OPL") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=4;
							} else if (thirdLine[0]=="OPR") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=5;
							} else if (thirdLine[0]=="OPT") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=6;
							} else if (thirdLine[0]=="OPB") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.OBSTRUCTION;
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].subType=7;

							} else if (thirdLine[0]=="X") {
								waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].type=FodderType.TERMINATOR;
							}
							waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].node=int.Parse(thirdLine[1]);
							// Integer milliseconds are divided by 1000f, so "250" becomes 0.25
							// seconds.
							waveLevelData[level1].waveData[waveLevelDataIndex1].itemData[i2].time=int.Parse(thirdLine[2])/1000f;
						}
						
						waveLevelDataIndex1++;
					} else if (level2>level1) {
						break;
					}
				}
			}
		}

		// get starting height
		groundHeight=gameObject.transform.position.y;

		// pools
		fodderCount=fodderGroup.childCount;
		fodder=new Transform[fodderCount];
		fodderScript=new FodderScript[fodderCount];
		for (int i1=0; i1<fodderCount; i1++) {
			fodder[i1]=fodderGroup.GetChild(i1);
			fodderScript[i1]=(FodderScript)fodder[i1].GetComponent(typeof(FodderScript));
			// The children of the group serve only as templates for Instantiate, so each is
			// deactivated and hidden; Dispatch activates and shows the clones.
			fodder[i1].gameObject.active=false;
			SetVisibility(fodder[i1].gameObject, false);
		}

		obstructionCount=obstructionGroup.childCount;
		obstruction=new Transform[obstructionCount];
		obstructionScript=new ObstructionScript[obstructionCount];
		for (int i1=0; i1<obstructionCount; i1++) {
			obstruction[i1]=obstructionGroup.GetChild(i1);
			obstructionScript[i1]=(ObstructionScript)obstruction[i1].GetComponent(typeof(ObstructionScript));
			obstructionScript[i1].gameObject.active=false;
			SetVisibility(obstructionScript[i1].gameObject, false);
		}

		dispatchNodesCount=gameObject.transform.childCount;
		dispatchNodesScript=new DispatchNodeScript[dispatchNodesCount];
		dispatchNodes=new Transform[dispatchNodesCount];
		for (int i1=0; i1<dispatchNodesCount; i1++) {
			Transform node=gameObject.transform.GetChild(i1);
			DispatchNodeScript nodeScript=(DispatchNodeScript)node.GetComponent(typeof(DispatchNodeScript));
			// Nodes are stored at their nodeID rather than at their child order, so the IDs must
			// run from 0 to the child count minus one with no repeats, and wave items refer to
			// nodes by this ID.
			dispatchNodes[nodeScript.nodeID]=node;
			dispatchNodesScript[nodeScript.nodeID]=nodeScript;
		}

		tempFodder=new int[fodderCount];
		tempCummulativeProbability=new int[fodderCount];
		
		// The dispatcher stays idle until StartWave is called.
		dispatcherState=DispatcherState.INACTIVE;
	}
	
	/// <summary>
	/// Lets each pooled fodder template run its CheckActiveDate first, then starts at level 0 and
	/// turns on spawning in Update.
	/// </summary>
	public void StartWave () {
		for (int i1=0; i1<fodderCount; i1++) {
			fodderScript[i1].CheckActiveDate();
		}

		pickNextWave (0);

		dispatcherState=DispatcherState.ACTIVE;
	}

	/// <summary>
	/// Selects a weighted random variation of the given level and rewinds the item cursor and wave
	/// clock; levels above maxLevel are clamped to maxLevel.
	/// </summary>
	private void pickNextWave (int level) {
		currentLevel=level;
		if (currentLevel>maxLevel) {
			currentLevel=maxLevel;
		}

		// A level whose total weight is zero is stepped over once, to the next level (still
		// clamped), before the draw.
		if (waveLevelData[currentLevel].totalProbability==0) {
			currentLevel++;
			if (currentLevel>maxLevel) {
				currentLevel=maxLevel;
			}
		}

		// The draw is 0..total-1. For weights 10,10, draws 0..9 pick the first and 10..19 pick
		// the second. A level whose weights are all zero plays its first variation.
		int random=UnityEngine.Random.Range(0, waveLevelData[currentLevel].totalProbability);
		int cummulativeProbability=0;

		currentVariation=0;
		while (currentVariation<waveLevelData[currentLevel].numVariations) {
			cummulativeProbability+=waveLevelData[currentLevel].waveData[currentVariation].probability;
			if (random<cummulativeProbability || cummulativeProbability==waveLevelData[currentLevel].totalProbability) {
				break;
			}
			currentVariation++;
		}

		currentItem=0;

		waveTime=0;
	}

	/// <summary>
	/// Switches every MeshRenderer and SkinnedMeshRenderer on the object and its descendants on or
	/// off, without changing whether the objects are active.
	/// </summary>
	private void SetVisibility (GameObject go, bool vis) {
		Transform[] transforms=go.GetComponentsInChildren<Transform>();
		for (int i1=0; i1<transforms.Length; i1++) {
			if (transforms[i1].gameObject.GetComponent<MeshRenderer>()) {
				transforms[i1].gameObject.GetComponent<MeshRenderer>().enabled=vis;
			}
			if (transforms[i1].gameObject.GetComponent<SkinnedMeshRenderer>()) {
				transforms[i1].gameObject.GetComponent<SkinnedMeshRenderer>().enabled=vis;
			}
		}
	}

	public int GetLevel () {
		return currentLevel;
	}

	public void Frenzy () {
		// Frenzy advances to the next level whose waves all have zero probability, or to
		// maxLevel. A level with no wave definitions is passed over. The first variation of that
		// level is then played from its start.
		while (currentLevel<maxLevel) {
			currentLevel++;
			if (waveLevelData[currentLevel].totalProbability==0 && waveLevelData[currentLevel].numVariations>0) {
				break;
			}
		}

		currentVariation=0;
		currentItem=0;
			waveTime=0;
	}

	/// <summary>
	/// Only acts from ACTIVE. Layer 8 objects that have a rigidbody have their velocities stored in
	/// buffers and are put to sleep; layer 11 objects that carry an ObstructionScript are told to
	/// pause.
	/// </summary>
	public void Pause () {
		if (dispatcherState==DispatcherState.ACTIVE) {
			GameObject[] array=(GameObject[])FindObjectsOfType (typeof(GameObject));
			int count=0;
			int index=0;
			for (int i1=0; i1<array.Length; i1++) {			
				// This count includes active layer 8 objects without a rigidbody, so the buffers
				// can be larger than the number of entries actually written.
				if (array[i1].layer==8 && array[i1].gameObject.active) {
					count++;
				}
			}

			tempVelocityBuffer=new Vector3[count];
			tempAngularVelocityBuffer=new Vector3[count];
			
			for (int i1=0; i1<array.Length; i1++) {			
				if (array[i1].gameObject.active) {
					if (array[i1].layer==8) {
						if (array[i1].rigidbody!=null) {
							tempVelocityBuffer[index]=array[i1].rigidbody.velocity;
							tempAngularVelocityBuffer[index]=array[i1].rigidbody.angularVelocity;
							array[i1].rigidbody.Sleep();
							index++;
						}
					} else if (array[i1].layer==11) {
						ObstructionScript currentObstruction=array[i1].GetComponent<ObstructionScript>();
						if (currentObstruction) {
							currentObstruction.Pause();
						}
					}
				}
			}
			dispatcherState=DispatcherState.PAUSED;
		}
	}

	/// <summary>
	/// Only acts from PAUSED. It writes the stored velocities back in scan order, so each buffer
	/// entry goes to whichever active layer 8 rigidbody is found at that position in this scan.
	/// </summary>
	public void Resume () {
		if (dispatcherState==DispatcherState.PAUSED) {
			GameObject[] array=(GameObject[])FindObjectsOfType (typeof(GameObject));
			int count=0;
			for (int i1=0; i1<array.Length; i1++) {			
				if (array[i1].gameObject.active) {
					if (array[i1].layer==8) {
						if (array[i1].rigidbody!=null) {
							// The count index advances only for rigidbodies, in step with index in
							// Pause.
							array[i1].rigidbody.velocity=tempVelocityBuffer[count];
							array[i1].rigidbody.angularVelocity=tempAngularVelocityBuffer[count];
							array[i1].rigidbody.WakeUp();
							count++;
						}
					} else if (array[i1].layer==11) {
						ObstructionScript currentObstruction=array[i1].GetComponent<ObstructionScript>();
						if (currentObstruction) {
							currentObstruction.Resume();
						}
					}
				}
			}
			dispatcherState=DispatcherState.ACTIVE;
		}
	}

	/// <summary>
	/// A paused dispatcher is resumed first so that frozen bodies get their motion back before
	/// spawning stops.
	/// </summary>
	public void Kill () {
		if (dispatcherState==DispatcherState.PAUSED) {
			Resume();
		}
		dispatcherState=DispatcherState.INACTIVE;
	}

	/// <summary>
	/// Removes every active layer 8 object that carries a FodderScript through RemoveFromGame and
	/// wakes all their rigidbodies; the dispatcher state is left as it is.
	/// </summary>
	public void Reset () {
		GameObject[] array=(GameObject[])FindObjectsOfType (typeof(GameObject));	
		for (int i1=0; i1<array.Length; i1++) {			
			if (array[i1].layer==8 && array[i1].gameObject.active && array[i1].rigidbody!=null) {
				FodderScript flyingItem=array[i1].GetComponent<FodderScript>();
				if (flyingItem) {
					flyingItem.RemoveFromGame();
				}
				array[i1].rigidbody.WakeUp();
			}
		}
	}

	/// <summary>
	/// Picks one of the given node IDs at random, finds the node with that ID, and spawns there. It
	/// returns the chosen ID, or -1 without spawning when the dispatcher is not ACTIVE.
	/// </summary>
	private int Dispatch (FodderType type, int subType, int[] nodeID, float zoffset) {
		if (dispatcherState!=DispatcherState.ACTIVE) {
			return -1;
		}

		int dispatchIndex=0;
		int pickedNodeID=nodeID[UnityEngine.Random.Range(0, nodeID.Length)];

		// If no node carries the picked ID, dispatchIndex stays 0 and the spawn happens at the
		// first node.
		for (int i1=0; i1<dispatchNodesCount; i1++) {
			if (dispatchNodesScript[i1].nodeID==pickedNodeID) {
				dispatchIndex=i1;
			}
		}

		// dispatch node
		Dispatch (type, subType, dispatchIndex, zoffset);

		return pickedNodeID;
	}

	/// <summary>
	/// Spawns one item at the node with the given index. This overload does not check the
	/// dispatcher state; Update calls it only while ACTIVE.
	/// </summary>
	private void Dispatch (FodderType type, int subType, 
	                       int node, float zoffset) {

		if (type==FodderType.OBSTRUCTION) {
			ObstructionScript.ObstructionType obstructionTypeEnum=ObstructionScript.ObstructionType.STANDARDLEFT;
			// Subtype 0 and any value outside 1 to 7 keep STANDARDLEFT.
			switch (subType) {
			case 1:
				obstructionTypeEnum=ObstructionScript.ObstructionType.STANDARDRIGHT;
				break;

			case 2:
				obstructionTypeEnum=ObstructionScript.ObstructionType.STANDARDTOP;
				break;

			case 3:
				obstructionTypeEnum=ObstructionScript.ObstructionType.STANDARDBOTTOM;
				break;


			case 4:
				obstructionTypeEnum=ObstructionScript.ObstructionType.PEEKABOOLEFT;
				break;

			case 5:
				obstructionTypeEnum=ObstructionScript.ObstructionType.PEEKABOORIGHT;
				break;

			case 6:
				obstructionTypeEnum=ObstructionScript.ObstructionType.PEEKABOOTOP;
				break;

			case 7:
				obstructionTypeEnum=ObstructionScript.ObstructionType.PEEKABOOBOTTOM;
				break;
			}

			// Clones the first pooled obstruction of the wanted kind at the node's position,
			// without the z-offset, and passes it the node's obstructionAngle. If no template
			// matches, nothing spawns.
			for (int i1=0; i1<obstruction.Length; i1++) {
				if (obstructionScript[i1].type==obstructionTypeEnum) {
					Transform newObstruction=(Transform)Instantiate(obstruction[i1]);
					Vector3 newObstructionPosition;
					newObstructionPosition.x=dispatchNodes[node].transform.position.x;
					newObstructionPosition.y=dispatchNodes[node].transform.position.y;
					newObstructionPosition.z=dispatchNodes[node].transform.position.z;
					newObstruction.position=newObstructionPosition;
					newObstruction.gameObject.active=true;
					SetVisibility(newObstruction.gameObject, true);					

					ObstructionScript newObstructionScript=(ObstructionScript)newObstruction.GetComponent(typeof(ObstructionScript));
					newObstructionScript.Dispatch (dispatchNodesScript[node].obstructionAngle);
					break;
				}
			}
		} else {
			// In a standard game with no strikes, a BONUS item spawns as an ordinary STANDARD one.
			if (type==FodderType.BONUS &&
			    gameManagerScript.GetGameType()==GameManagerScript.GameType.STANDARD &&
			    gameManagerScript.GetStrikes()==0) {
				type=FodderType.STANDARD;
			}
			int candidates=0;
			int cumulativeProbability=0;
			// Candidates are pooled templates of the requested type whose level is at or below the
			// current level; running weight totals are recorded alongside their pool indices. If
			// there are no candidates, nothing spawns.
			for (int i1=0; i1<fodderCount; i1++) {
				if (fodderScript[i1].type==type && fodderScript[i1].level<=currentLevel) {
					tempFodder[candidates]=i1;
					cumulativeProbability+=fodderScript[i1].probability;
					tempCummulativeProbability[candidates]=cumulativeProbability;
					candidates++;
				}
			}
			if (candidates>0) {
				// randomly pick an item from the candidate list
				int random=UnityEngine.Random.Range(0, cumulativeProbability);
				int candidate;
				// The first candidate whose running total exceeds the draw wins; for example,
				// weights 5 and 15 give totals 5 and 20, so draws 0 to 4 pick the first and 5 to
				// 19 pick the second.
				for (candidate=0; candidate<candidates; candidate++) {
					if (random<tempCummulativeProbability[candidate]) {
						break;
					}
				}
				
				// The clone starts at the node with the slot z-offset added and a random
				// orientation.
				Transform newFodder=(Transform)Instantiate(fodder[tempFodder[candidate]]);
				Vector3 newFodderPosition;
				newFodderPosition.x=dispatchNodes[node].transform.position.x;
				newFodderPosition.y=dispatchNodes[node].transform.position.y;
				newFodderPosition.z=dispatchNodes[node].transform.position.z+zoffset;
				newFodder.position=newFodderPosition;
				newFodder.rotation=Quaternion.Euler(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));
				
				// Launch speed, angle and drag are each drawn from the node's own minimum to
				// maximum range.
				float initialVelocity=UnityEngine.Random.Range(dispatchNodesScript[node].velocityMinimum, dispatchNodesScript[node].velocityMaximum);
				float initialAngle=UnityEngine.Random.Range(dispatchNodesScript[node].dispatchAngleMinimum, dispatchNodesScript[node].dispatchAngleMaximum)*Mathf.Deg2Rad;
				Vector3 initialVelocity3D;
				// The angle is measured from vertical: 0 degrees launches straight up, and 90
				// degrees launches along +x. Motion stays in the x-y plane.
				initialVelocity3D.x=initialVelocity*Mathf.Sin(initialAngle);
				initialVelocity3D.y=initialVelocity*Mathf.Cos(initialAngle);
				initialVelocity3D.z=0;
				newFodder.rigidbody.velocity=initialVelocity3D;
				
				Vector3 angularVelocity;
				angularVelocity.x=UnityEngine.Random.Range(-angularVelocityRange, angularVelocityRange);
				angularVelocity.y=UnityEngine.Random.Range(-angularVelocityRange, angularVelocityRange);
				angularVelocity.z=UnityEngine.Random.Range(-angularVelocityRange, angularVelocityRange);
				newFodder.rigidbody.angularVelocity=angularVelocity;
				newFodder.rigidbody.drag=UnityEngine.Random.Range(dispatchNodesScript[node].dragMinimum, dispatchNodesScript[node].dragMaximum);
				newFodder.gameObject.active=true;
				SetVisibility (newFodder.gameObject, true);

				FodderScript newFodderScript=(FodderScript)newFodder.GetComponent(typeof(FodderScript));
				// The clone is fully positioned, moving, active and visible before its own
				// Dispatch runs.
				newFodderScript.Dispatch();
			}
		}
	}

	// Update is called once per frame
	void Update () {

		// Spawns each item whose time has come, then advances the wave clock, so items at time 0
		// spawn on the first active frame.
		if (dispatcherState==DispatcherState.ACTIVE) {

			// Items must be listed in nondecreasing time order: the loop stops at the first item
			// not yet due, and currentItem persists between frames so no item spawns twice.
			for (int i1=currentItem; i1<waveLevelData[currentLevel].waveData[currentVariation].numItems; i1++) {
				if (waveLevelData[currentLevel].waveData[currentVariation].itemData[i1].time<=waveTime) {
					// The terminator moves to the next level; pickNextWave clamps it to maxLevel
					// and resets currentItem and waveTime.
					if (waveLevelData[currentLevel].waveData[currentVariation].itemData[i1].type==FodderType.TERMINATOR) {
						currentLevel++;
						pickNextWave(currentLevel);
						break;
					}

					// determine z-offset
					float zoffset=(zoffsetCount-NumZOffsetSlots/2)*ZOffsetSlotSize;

					Dispatch (waveLevelData[currentLevel].waveData[currentVariation].itemData[i1].type,
					          waveLevelData[currentLevel].waveData[currentVariation].itemData[i1].subType,
					          waveLevelData[currentLevel].waveData[currentVariation].itemData[i1].node, zoffset);
					// With 6 slots of 0.1, the counter cycles 0 to 5, giving offsets -0.3, -0.2,
					// -0.1, 0, 0.1 and 0.2 before wrapping back to -0.3.
					zoffsetCount++;
					if (zoffsetCount==NumZOffsetSlots) {
						zoffsetCount=0;
					}

					currentItem++;
				} else {
					break;
				}
			}

			// waveTime uses scaled deltaTime, so a lower time scale also slows the wave schedule.
			waveTime+=Time.deltaTime;
		}

	}
}
