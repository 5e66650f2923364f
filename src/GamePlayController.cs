/*
 * Builds and runs an endless road for a driving game. Start creates three reusable road pieces,
 * each a straight road plus a crossroad, and spawns the player car. Update then rotates those
 * pieces forward as the player passes them, and shifts the scene and vehicles back whenever the
 * player goes beyond distanceCut. Update also drives the traffic generator and adds score for
 * checkpoints and for each 10 units of distance. Traffic vehicles come from two FIFO pools, one
 * normal and one heavy, and the static gameEnded event finishes the run by saving a ranking
 * record.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayController : MonoBehaviour {
	/// <summary>
	/// Length of each straight road piece and the spacing between score checkpoints; the road
	/// builder lays props and buildings along z 0 to this value.
	/// </summary>
	public const float checkPointDis = 1000f;
	public const float playerStartPos = 100f;
	/// <summary>
	/// Once the player's z passes this value, the whole world is moved back by it so coordinates
	/// stay small.
	/// </summary>
	public const float distanceCut = 20000f;
	/// <summary>
	/// Distance in units per point of score; also used as the bounds of several Random.Range calls
	/// below.
	/// </summary>
	const int m2scroe = 10;
	
	[HideInInspector]
	public GameObject vehicleNode;
	[HideInInspector]
	public GameObject vehicleBinNode;
	[HideInInspector]
	public GameObject sceneNode;
	[HideInInspector]
	public Vehicle playerVehicle;
	[HideInInspector]
	public PlayerVehicleCtrl playerCtrl;
	public static GamePlayController instance;
	//--------
	[HideInInspector]
	public ulong score;
	[HideInInspector]
	public float nextCheckPoint;

	//--------
	public PlayerFollow playerFollow;
	public GameObject[] trafficVehicleTypes;
	public GameObject[] trafficVehicleHeavyTypes;
	public GameObject[] sideTrees;
	public GameObject[] buildings;
	public GameObject[] buildingsCorner;
	public GameObject[] roofProps;
	public GameObject roadLamp;
	public GameObject trash;
	public GameObject fireHydrant;
	public GameObject roadType;
	public GameObject crossType;
	public GameObject groundType;
	public GameObject trafficLightType;
	public GameObject coinType;

	private TrafficGenerator trafficGen;

	public GameObject[] trafficCars;
	public GameObject[] roadBlocks;
	public GameObject[] vlcCans;
	public GameObject[] sideTres;
	public GameObject[] coinsParent;
	public GameObject[] powerPickups;
	public GameObject[] playerBIKEs;

	public int collectedCoinsCounts;

	/// <summary>
	/// Number of world shifts done so far; GetDistance adds 20000 per shift.
	/// </summary>
	public int distanceTravelledCut;
	public int distanceTravelled;
	public int distanceTravelledScored;
	public bool isGameEnded;
	public GameObject playerObj;
	public GameObject gameEndMenu;

	public TextMesh coinsText;
	public TextMesh distanceText;
	public TextMesh speedText;

	public TextMesh gameOverTxt;

	/// <summary>
	/// Pools of deactivated traffic vehicles. New ones go on the tail and reuse takes from the
	/// head, so the oldest parked vehicle comes back first.
	/// </summary>
	public LinkedList<GameObject> bin = new LinkedList<GameObject>();
	public LinkedList<GameObject> binHeavy = new LinkedList<GameObject>();
	//=================================
	[HideInInspector]
	public RoadSegment curSeg = new RoadSegment();
	/// <summary>
	/// The three pieces always sit end to end as last, current and next; Update moves the last one
	/// ahead of next when the player leaves current.
	/// </summary>
	[HideInInspector]
	public RoadSegment lastSeg = new RoadSegment();
	[HideInInspector]
	public RoadSegment nextSeg = new RoadSegment();

	/// <summary>
	/// The scene must contain objects named "Vehicles", "Bin" and "Scene". Later code parents
	/// spawned objects under these and the world shift moves their children.
	/// </summary>
	void Awake() {
		instance = this;
		vehicleNode = GameObject.Find("Vehicles");
		vehicleBinNode = GameObject.Find("Bin");
		sceneNode = GameObject.Find("Scene");
		distanceTravelledCut = 0;
		distanceTravelled = 0;
		distanceTravelledScored = 0;
		isGameEnded = false;
		collectedCoinsCounts = 0;
		trafficGen = new TrafficGenerator(this);
		// Audio is paused only when the stored "Mute" value is 1, as GameUI reads it. A missing key
		// counts as 0 and leaves audio on.
		if(PlayerPrefs.GetInt("Mute",0) != 1){
			AudioListener.pause = false;
		}else{
			AudioListener.pause = true;
		}
		
	}

	void Start() {
		collectedCoinsCounts = 0;
		RoadLines.Init();
		//============
		lastSeg.road = _GenSceneSegment(true, true);
		lastSeg.road.transform.position = new Vector3(0f, 0f, 0f);
		lastSeg.cross = _GenCross();
		lastSeg.cross.transform.position = new Vector3(0f, 0f, checkPointDis);
		// The spare piece begins hidden and is only turned on when Update recycles it as the next
		// piece.
		lastSeg.road.gameObject.SetActive(false);
		lastSeg.cross.gameObject.SetActive(false);

		// Each crossroad is 35.1 long and centred 17.55 past its road's end. That gives current
		// road 0 to 1000, cross centred at 1017.55, next road from 1035.1 and next cross at
		// 2052.65.
		curSeg.road = _GenSceneSegment(true, true);
		curSeg.road.transform.position = new Vector3(0f, 0f, 0f);
		curSeg.cross = _GenCross();
		curSeg.cross.transform.position = new Vector3(0f, 0f, checkPointDis + 17.55f );

		nextSeg.road = _GenSceneSegment(true, true);
		nextSeg.road.transform.position = new Vector3(0f, 0f, checkPointDis + 35.1f );
		nextSeg.cross = _GenCross();
		nextSeg.cross.transform.position = new Vector3(0f, 0f, checkPointDis * 2 + 35.1f + 17.55f );

		//============
		if(!VehicleInfo.instance.IsUnlocked(VehicleInfo.instance.data.curSelection)){
			// A saved selection that is no longer unlocked falls back to vehicle 0, and the
			// fallback is saved.
			VehicleInfo.instance.data.curSelection = 0;
			VehicleInfo.instance.Save();
		}
		// The player car goes under the Vehicles node, so the world shift carries it along with
		// the traffic.
		GameObject car = GameObject.Instantiate<GameObject>(VehicleInfo.instance.GetCurModel());
		car.transform.SetParent(vehicleNode.transform);
		playerCtrl = car.AddComponent<PlayerVehicleCtrl>();
		playerCtrl.Init(3, playerStartPos,VehicleInfo.instance.data.curSelection);
		playerVehicle = car.GetComponent<Vehicle>();
		car.name = "Player-"+VehicleInfo.instance.GetCurModel().name;
		playerFollow.target = car.transform;
		// The first checkpoint is one stretch past the start position.
		nextCheckPoint = playerStartPos + checkPointDis;
		score = 0;
		OnGameStart();
	}

	void OnDestroy() {
		instance = null;
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable makes the end handler fire at most once per
	/// enable, because OnGameEnd disables this component.
	/// </summary>
	void OnEnable() {
		isGameEnded = false;
		PlayerVehicleCtrl.gameEnded += OnGameEnd;
		coinControl.isONMagetPower = false;
	}

	void OnDisable() {
		PlayerVehicleCtrl.gameEnded -= OnGameEnd;
	}

	/// <summary>
	/// Records score, total distance and the selected vehicle in the rankings, hides the in-game UI
	/// and sound, and shows the end menu 2 seconds later.
	/// </summary>
	void OnGameEnd(object obj, System.EventArgs args) {
		isGameEnded = true;
		Ranking.Load();
		Ranking.NewRecord(score, GetDistance(), VehicleInfo.instance.data.curSelection);
		Ranking.Save();
		Invoke("GameEndMenuActive",2f);
		GameUI.instance.gameMain.SetActive (false);
		SoundController.instance.BgSoundsObj.SetActive (false);
		SoundController.instance.Stop ();
		// Stops Update, so score and distance freeze at their final values.
		enabled = false;
	}
	void GameEndMenuActive(){
		GameUI.instance.endMenu.SetActive (true);
	}

	/// <summary>
	/// Starts traffic, hooks up player input, preloads ads while hiding the banner, and sends an
	/// analytics level-start event.
	/// </summary>
	public void OnGameStart() {
		trafficGen.OnStart();
		playerCtrl.GetRefInput();
		Ads.Instance().PrepareBannerAds();
		Ads.Instance().PrepareInterstitialAds();
		Ads.Instance().HideBannerAds();
		Umeng.GA.StartLevel("PlayStart");
	}


	/// <summary>
	/// Builds one road piece at the origin, spanning z 0 to checkPointDis, and returns it for the
	/// caller to move. Sidewalk props come first, then ground strips, then corner buildings, then a
	/// row of buildings on each side. Children take world positions while the parent sits at the
	/// origin, so moving the parent later keeps the layout.
	/// </summary>
	RoadModel _GenSceneSegment(bool startCorner, bool endCorner) {
		
		RoadModel seg = Instantiate<GameObject>(roadType).GetComponent<RoadModel>();
		seg.transform.SetParent(sceneNode.transform);
		seg.transform.position = new Vector3(0f, 0f, 0f);
		float StartZ = 0;

		float delta = 20;
		// 1000 / 20 gives 50 slots; i runs 1 to 49, placing prop pairs at z 20 through 980.
		int count = Mathf.FloorToInt(checkPointDis / delta);
		float offardis = 1.5f;
		for (int i = 1; i < count; ++i) {
			// Multiples of 8 (8, 16 … 48) get a lamp on each side turned toward the road.
			// Multiples of 11 that are not also multiples of 8 (11, 22, 33, 44) get a
			// trash/hydrant pair. Every other slot gets two random trees.
			if (i % 8 == 0) {
				GameObject go = Instantiate<GameObject>(roadLamp);
				go.transform.SetParent(seg.transform);
				go.transform.position = new Vector3( -(RoadModel.sideWalkNear + offardis), 0f, StartZ + i * delta);
				go.transform.Rotate(0, -90, 0);
				go = Instantiate<GameObject>(roadLamp);
				go.transform.SetParent(seg.transform);
				go.transform.position = new Vector3((RoadModel.sideWalkNear + offardis), 0f, StartZ + i * delta);
				go.transform.Rotate(0, 90, 0);
			}
			else if (i % 11 == 0) {
				// a is 0 or 1 and picks which side gets the trash, so each pair always has one
				// trash and one hydrant.
				int a = Random.Range(0, 2);
				GameObject go = Instantiate<GameObject>(a == 1 ? trash : fireHydrant);
				go.transform.SetParent(seg.transform);
				go.transform.position = new Vector3( -(RoadModel.sideWalkNear + offardis), 0f, StartZ + i * delta);
				go = Instantiate<GameObject>(a == 0 ? trash : fireHydrant);
				go.transform.SetParent(seg.transform);
				go.transform.position = new Vector3((RoadModel.sideWalkNear + offardis), 0f, StartZ + i * delta);
			}
			else{
				GameObject go = Instantiate<GameObject>(sideTrees[Random.Range(0, sideTrees.Length)]);
				go.transform.SetParent(seg.transform);
				go.transform.position = new Vector3( -(RoadModel.sideWalkNear + offardis), 0f, StartZ + i * delta);
				go.transform.Rotate(0, Random.Range(0, 4) * 90, 0);
				go = Instantiate<GameObject>(sideTrees[Random.Range(0, sideTrees.Length)]);
				go.transform.SetParent(seg.transform);
				go.transform.position = new Vector3(RoadModel.sideWalkNear + offardis, 0f, StartZ + i * delta);
				go.transform.Rotate(0, Random.Range(0, 4) * 90, 0);
			}
		}
		
		//////////////////////////////
		float zWidth = 30f;
		// Two ground strips, 31.5 wide and 1000 long, sit just below road level past each far
		// sidewalk and are centred on the piece.
		GameObject ground = Instantiate<GameObject>(groundType);
		ground.transform.SetParent(seg.transform);
		ground.transform.position = new  Vector3(-RoadModel.sideWalkFar - zWidth / 2, -0.05f ,StartZ + checkPointDis / 2);
		ground.transform.localScale = new Vector3(zWidth * 1.05f, 1, checkPointDis);
		GameObject ground2 = Instantiate<GameObject>(groundType);
		ground2.transform.SetParent(seg.transform);
		ground2.transform.position = new Vector3(RoadModel.sideWalkFar + zWidth / 2, -0.05f, StartZ + checkPointDis / 2);
		ground2.transform.localScale = new Vector3(zWidth * 1.05f, 1, checkPointDis);
		
		// Index 0 is the left (negative x) side and index 1 the right. from and to are the free z
		// range still open for buildings on that side.
		float[] from = new float[2]{StartZ, StartZ};
		float[] to = new float[2]{StartZ + checkPointDis, StartZ + checkPointDis};
		
		//////////////////////////////
		if (startCorner) {
			for (int i = 0; i < 2; ++i) {
				if (Random.Range(0, m2scroe) < -1) {
					float dis = Random.Range(5, 8);
					from[i] += dis;
				}
				else {
					// A start corner building's near edge is set at from[i], with its inner face
					// against the far sidewalk; from[i] then moves forward by the building's full
					// depth.
					GameObject corner = Instantiate<GameObject>(buildingsCorner[Random.Range(0, buildingsCorner.Length)]);
					if (i == 0) {
						corner.transform.Rotate(Vector3.up, -90);
					}
					Bounds bounds = corner.GetComponent<Collider>().bounds;
					Vector3 pos = new Vector3();
					if (i == 0) {
						pos.x = -RoadModel.sideWalkFar - bounds.extents.x;
					}
					else {
						pos.x = RoadModel.sideWalkFar + bounds.extents.x;
					}
					pos.y = 0.01f;
					pos.z = from[i] + bounds.extents.z;
					corner.transform.position = pos;
					from[i] += bounds.extents.z * 2f;
					corner.transform.SetParent(seg.transform);
					
					// Values 0 to 7 out of 0 to 9 pass, so a roof prop is added 8 times in 10, and
					// only if the model has a "RoofPoint" child.
					if (Random.Range(0, m2scroe) <= 7) {
						//proP
						Transform p = corner.transform.Find("RoofPoint");
						if (p != null) {
							int n = Random.Range(0, roofProps.Length);
							GameObject rProp = Instantiate<GameObject>(roofProps[n]);
							rProp.transform.SetParent(p);
							rProp.transform.localEulerAngles = roofProps[n].transform.eulerAngles;
							rProp.transform.localPosition = Vector3.zero;
						}
					}
				}
			}
		}
		if (endCorner) {
			for (int i = 0; i < 2; ++i) {
				if (Random.Range(0, m2scroe) <-1) {
					float dis = Random.Range(5, 8);
					to[i] -= dis;
				}
				else {
					// End corners mirror the start corners: each building is placed with its far
					// edge at to[i], and to[i] shrinks by its depth.
					GameObject corner = Instantiate<GameObject>(buildingsCorner[Random.Range(0, buildingsCorner.Length)]);
					if (i == 0) {
						corner.transform.Rotate(Vector3.up, 180f);
					}
					else {
						corner.transform.Rotate(Vector3.up, 90f);
					}
					Bounds bounds = corner.GetComponent<Collider>().bounds;
					Vector3 pos = new Vector3();
					if (i == 0) {
						pos.x = -RoadModel.sideWalkFar - bounds.extents.x;
					}
					else {
						pos.x = RoadModel.sideWalkFar + bounds.extents.x;
					}
					pos.y = 0f;
					pos.z = to[i] - bounds.extents.z;
					corner.transform.position = pos;
					to[i] -= bounds.extents.z * 2f;
					corner.transform.SetParent(seg.transform);
					
					if (Random.Range(0, m2scroe) <= 7) {
						//proP
						Transform p = corner.transform.Find("RoofPoint");
						if (p != null) {
							int n = Random.Range(0, roofProps.Length);
							GameObject rProp = Instantiate<GameObject>(roofProps[n]);
							rProp.transform.SetParent(p);
							rProp.transform.localEulerAngles = roofProps[n].transform.eulerAngles;
							rProp.transform.localPosition = Vector3.zero;
						}
					}
				}
			}
		}
		// Fills each side's remaining range, alternating between the from end and the to end so
		// the row closes toward the middle.
		for (int i = 0; i < 2; ++i) {
			int shortCount = 0;
			bool tree = true;
			while (from[i] < to[i]) {
				int r = Random.Range(0, 100);
				if (r < 0) {
					float dis = Random.Range(3, 6);
					from[i] += dis;
				}
				else {
					GameObject building = Instantiate<GameObject>(buildings[Random.Range(0, buildings.Length)]);
					building.transform.Rotate(Vector3.up, -90);
					if (i == 1) {
						// Right-side buildings are mirrored by negating x scale so both rows face
						// the road.
						building.transform.localScale = new Vector3(-building.transform.localScale.x, 
						                                            building.transform.localScale.y, 
						                                            building.transform.localScale.z);
					}
					
					Bounds bounds = building.GetComponent<Collider>().bounds;
					// A building deeper than the remaining gap is discarded. After three such
					// misses in total on one side, the gap's middle gets one tree at 1.5x scale
					// and that side stops.
					if (bounds.extents.z * 2 > to[i] - from[i]) {
						Destroy(building);
						shortCount++;
						if (shortCount >= 3) {
							GameObject go = Instantiate<GameObject>(sideTrees[0]);
							go.transform.SetParent(seg.transform);
							go.transform.position = new Vector3( i == 0 ? -RoadModel.sideWalkFar : RoadModel.sideWalkFar,0f, (from[i] + to[i]) / 2);
							go.transform.Rotate(0, Random.Range(0, 4) * 90, 0);
							go.transform.localScale = new Vector3( 1.5f,1.5f,1.5f);
							break;
						}
					}
					else {
						// tree only toggles which end receives the next building; it does not
						// place a tree.
						if (tree) {
							Vector3 pos = new Vector3();
							if (i == 0) {
								pos.x = -RoadModel.sideWalkFar - bounds.extents.x;
							}
							else {
								pos.x = RoadModel.sideWalkFar + bounds.extents.x;
							}
							pos.y = 0f;
							pos.z = from[i] + bounds.extents.z;
							building.transform.position = pos;
							from[i] += bounds.extents.z * 2f;
							// The integer overload returns 10 to 14, so buildings are spaced 10 to
							// 14 units apart.
							float gap = Random.Range(m2scroe, 15);
							from[i] += gap;
						}
						else {
							Vector3 pos = new Vector3();
							if (i == 0) {
								pos.x = -RoadModel.sideWalkFar - bounds.extents.x;
							}
							else {
								pos.x = RoadModel.sideWalkFar + bounds.extents.x;
							}
							pos.y = 0f;
							pos.z = to[i] - bounds.extents.z;
							building.transform.position = pos;
							to[i] -= bounds.extents.z * 2f;
							float gap = Random.Range(m2scroe, 15);
							to[i] -= gap;
						}
						tree = !tree;
						building.transform.SetParent(seg.transform);
						
					}
				}
			}
		}

		return seg;
	}

	/// <summary>
	/// Builds one crossroad centred at z 17.55 and returns it for the caller to move. Its cross
	/// street runs along x, and children keep their offsets from that centre. It adds trees, four
	/// ground patches, building rows and four traffic lights.
	/// </summary>
	CrossModel _GenCross() {

		float StartZ = 0;
		CrossModel cross = Instantiate<GameObject>(crossType).GetComponent<CrossModel>();
		cross.transform.SetParent(sceneNode.transform);
		cross.transform.position = new Vector3( 0f, 0f, StartZ + 17.55f);
		//=======
		float z = StartZ + 17.55f;
		float delta = 10;
		int count = 5;
		float offardis = 1.5f;
		for (int i = 0; i < 2; ++i) {
			float cPosZ;
			if (i == 0) {
				cPosZ = z - (RoadModel.sideWalkNear + offardis);
			} else {
				cPosZ = z + (RoadModel.sideWalkNear + offardis);
			}
			for (int j = 1; j < count; ++j) {
				// Four trees per row on each side of the cross street, at x ±27.55, ±37.55, ±47.55
				// and ±57.55.
				GameObject go = Instantiate<GameObject>(sideTrees[Random.Range(0, sideTrees.Length)]);
				go.transform.SetParent(cross.transform);
				go.transform.position = new Vector3( 17.55f + j * delta, 0f, cPosZ);
				go.transform.Rotate(0, Random.Range(0, 4) * 90, 0);
				go = Instantiate<GameObject>(sideTrees[Random.Range(0, sideTrees.Length)]);
				go.transform.SetParent(cross.transform);
				go.transform.position = new Vector3( -17.55f - j * delta, 0f, cPosZ);
				go.transform.Rotate(0, Random.Range(0, 4) * 90, 0);
			}
		}
		//////////////////////////////
		float zWidth = 30f;
		float xWidth = 50f;
		// 17.55 + 25 + 30 = 72.55: the x centre of each 50 × 30 ground patch, one per quadrant.
		float gWidth = 17.55f + xWidth / 2 + zWidth;
		float zDis = RoadModel.sideWalkFar + zWidth / 2;
		GameObject ground = Instantiate<GameObject>(groundType);
		ground.transform.SetParent(cross.transform);
		ground.transform.position = new  Vector3(gWidth, -0.05f ,z + zDis);
		ground.transform.localScale = new Vector3(xWidth , 1, zWidth);
		GameObject ground2 = Instantiate<GameObject>(groundType);
		ground2.transform.SetParent(cross.transform);
		ground2.transform.position = new Vector3(gWidth, -0.05f, z - zDis);
		ground2.transform.localScale = new Vector3(xWidth , 1, zWidth);
		GameObject ground3 = Instantiate<GameObject>(groundType);
		ground3.transform.SetParent(cross.transform);
		ground3.transform.position = new Vector3(-gWidth, -0.05f, z + zDis);
		ground3.transform.localScale = new Vector3(xWidth , 1, zWidth);
		GameObject ground4 = Instantiate<GameObject>(groundType);
		ground4.transform.SetParent(cross.transform);
		ground4.transform.position = new Vector3(-gWidth, -0.05f, z - zDis);
		ground4.transform.localScale = new Vector3(xWidth , 1, zWidth);
		// k mirrors the fill to negative and positive x. Each row starts at 30.55 and keeps adding
		// buildings until its running edge reaches 67.55, so the last building can reach past that
		// point.
		for (int k = -1; k <= 1; k += 2) {
			float[] from = new float[2]{17.55f + xWidth, 17.55f + xWidth};
			float[] to  = new float[2]{30.55f, 30.55f};
			for (int i = 0; i < 2; ++i) {
				while (to[i] < from[i]) {
					// The exclusive upper bound leaves the last two building prefabs out of
					// crossroads, so the array needs at least three entries.
					GameObject building = Instantiate<GameObject>(buildings[Random.Range(0, buildings.Length-2)]);
					if (i == 0) {
						building.transform.localScale = new Vector3(-building.transform.localScale.x, 
						                                            building.transform.localScale.y, 
						                                            building.transform.localScale.z);
					}
					
					Bounds bounds = building.GetComponent<Collider>().bounds;
					
					Vector3 pos = new Vector3();
					if (i == 0) {
						pos.z = z - RoadModel.sideWalkFar - bounds.extents.x;
					}
					else {
						pos.z = z + RoadModel.sideWalkFar + bounds.extents.x;
					}
					pos.y = 0f;
					pos.x = (to[i] + bounds.extents.x) * k;
					building.transform.position = pos;
					to[i] += bounds.extents.x * 2f;
					
					building.transform.SetParent(cross.transform);
				}
			}
		}

		//light
		float lightPos = 12.3f;
		// Four lights sit 12.3 from the centre, one per corner, each turned to a different
		// heading.
		GameObject light = Instantiate<GameObject>(trafficLightType);
		light.transform.SetParent(cross.transform);
		light.transform.localPosition = new Vector3(lightPos, 0, lightPos);
		light.transform.Rotate(0, 90, 0);
		light = Instantiate<GameObject>(trafficLightType);
		light.transform.SetParent(cross.transform);
		light.transform.localPosition = new Vector3(-lightPos, 0, lightPos);
		light = Instantiate<GameObject>(trafficLightType);
		light.transform.SetParent(cross.transform);
		light.transform.localPosition = new Vector3(lightPos, 0, -lightPos);
		light.transform.Rotate(0, 180, 0);
		light = Instantiate<GameObject>(trafficLightType);
		light.transform.SetParent(cross.transform);
		light.transform.localPosition = new Vector3(-lightPos, 0, -lightPos);
		light.transform.Rotate(0, -90, 0);
		
		return cross;
	}


	/// <summary>
	/// Each frame, in order: recycle road pieces, hide the piece behind the player, shift the world
	/// if needed, run traffic, check for a checkpoint, then update distance and distance score.
	/// </summary>
	void Update() {
		//Rebuild Segment
		float p = playerVehicle.transform.position.z;
		// Example: the player passes 1035.1; current becomes the piece at 1035.1 (ending at
		// 2070.2), and the old last piece is moved to 2070.2 with its cross at 3087.75.
		if (p > curSeg.distance) {
			bool haveCross = nextSeg.cross != null;
			RoadModel  tempSeg = lastSeg.road;
			CrossModel tempCross = lastSeg.cross;

			lastSeg.cross = curSeg.cross;
			lastSeg.road = curSeg.road;

			curSeg.cross = nextSeg.cross;
			curSeg.road = nextSeg.road;

			nextSeg.road = tempSeg;
			nextSeg.road.gameObject.SetActive(true);
			nextSeg.road.transform.position = new Vector3(0f, 0f, curSeg.distance);

			nextSeg.cross= tempCross;
			nextSeg.cross.gameObject.SetActive(true);
			nextSeg.cross.transform.position = new Vector3(0f, 0f, curSeg.distance + checkPointDis + 17.55f);
		}

		// The last road is hidden once the player is more than 1100 past its start, and the last
		// cross once the player is more than 117.55 past its centre.
		if (lastSeg.road.transform.position.z + playerStartPos + checkPointDis < p) {
			lastSeg.road.gameObject.SetActive(false);
		}
		if (lastSeg.cross.transform.position.z + playerStartPos  + 17.55f < p) {
			lastSeg.cross.gameObject.SetActive(false);
		}

		//Cut
		if (p > distanceCut) {
			// Scene children move in local z and vehicles in world z. p, the traffic spawn
			// position and the next checkpoint move by the same amount, so all comparisons below
			// still line up. Parked bin vehicles are not moved.
			for (int i = 0; i < sceneNode.transform.childCount; i++) {
				sceneNode.transform.GetChild(i).transform.localPosition -= new Vector3(0, 0, distanceCut);
			}
			for (int i = 0; i < vehicleNode.transform.childCount; i++) {
				vehicleNode.transform.GetChild(i).transform.position -= new Vector3(0, 0, distanceCut);
			}

			trafficGen.curGenPos -= distanceCut;
			nextCheckPoint -= distanceCut;
			p -= distanceCut;
			distanceTravelledCut++;
		}
		//Gen traffic
		trafficGen.OnUpdate();
		// At most one checkpoint is awarded per frame, with its points coming from the player
		// controller.
		if (p > nextCheckPoint) {
			nextCheckPoint += checkPointDis;
			score +=(ulong)playerCtrl.AtCheckPoint();
		}

		if (!isGameEnded) {
			// The 100 m start offset is removed from the count before and after each cut: a cut moves
			// the world back by exactly distanceCut, so the distance runs on without a jump.
			distanceTravelled = Mathf.RoundToInt(playerVehicle.transform.position.z - playerStartPos);
		}
		double dis = GetDistance();
		// One point per frame at most: with distance 25 and 0 scored, the first frame gives a
		// point (scored 10), the next gives one more (scored 20), then 25 > 30 fails.
		if (dis > m2scroe + distanceTravelledScored) {
			score++;
			distanceTravelledScored += m2scroe;
		}
	}

	/// <summary>
	/// After one cut at z 500: 1 × 20000 + 500 - 100 = 20400.
	/// </summary>
	public double GetDistance() {
		return distanceTravelledCut * distanceCut + distanceTravelled;
	}

	//=====================

	public Vehicle GenTrafficVehicle(bool isHeavy) {
		int type;
		GameObject go;
		if (isHeavy) {
			// A new vehicle is created until 115 heavy (or 60 normal) ones are parked in the pool;
			// after that the oldest parked one is reused and keeps its name. Either way it is put
			// under the Vehicles node so world shifts move it.
			if (binHeavy.Count < 115) {
				type = Random.Range(0, trafficVehicleHeavyTypes.Length);
				go = GameObject.Instantiate<GameObject>(trafficVehicleHeavyTypes[type]);
				go.name = "Traffic-"+trafficVehicleHeavyTypes[type].name;
			}else{
				go = binHeavy.First.Value;
				binHeavy.RemoveFirst();
				go.SetActive(true);
			}
		}
		else {
			if (bin.Count < 60) {
				type = Random.Range(0, trafficVehicleTypes.Length);				
				go = GameObject.Instantiate<GameObject>(trafficVehicleTypes[type]);
				go.name = "Traffic-"+trafficVehicleTypes[type].name;
			}else{
				go = bin.First.Value;
				bin.RemoveFirst();
				go.SetActive(true);
			}
		}
		go.transform.SetParent(vehicleNode.transform);
		return go.GetComponent<Vehicle>();
	}

	/// <summary>
	/// Parks the vehicle under the Bin node, switches it off and appends it to the pool chosen by
	/// heavy; the caller must pass the same kind it was created as.
	/// </summary>
	public void DeleteTrafficVehicle(GameObject go, bool heavy) {
		go.transform.SetParent(vehicleBinNode.transform);
		go.SetActive(false);
		if (heavy) {
			binHeavy.AddLast(go);
		}
		else {
			bin.AddLast(go);
		}
	}

	/// <summary>
	/// Lays a coin pattern starting 100 ahead of the player, spaced 3 apart in z, in lane pos (0 to
	/// 5) of RoadLines.xPosition, which must have at least six entries. Type 0 is a line of 3 to 5
	/// coins. Type 1 is 4 to 6 coin pairs in two neighbouring lanes. Type 2 is 4 to 7 coins
	/// alternating between those two lanes.
	/// </summary>
	void GenCoins() {
		int type = Random.Range(0, 3);
		int pos = Random.Range(0, 6);
		int count;
		float z = playerVehicle.transform.position.z + playerStartPos;
		int per;
		switch (type) {
		case 0:
			{
				count = Random.Range(3, 6);
				
				for (int i = 0; i < count; ++i) {
					GameObject go = Instantiate<GameObject>(coinType);
					go.transform.SetParent(sceneNode.transform);
					go.transform.position = new Vector3(RoadLines.xPosition[pos], 0.7f, z + i * 3);
				}
				break;
			}
		case 1:
			{
				per = Random.Range(0, 2) == 1 ? -1 : 1;
				count = Random.Range(4, 7);
				// The second lane is turned back inside the road: pos 0 with per -1 becomes per
				// +1, and pos 5 with per +1 becomes -1.
				if (per + pos < 0 || per + pos >= 6) {
					per = -per;
				}
				for (int i = 0; i < count; ++i) {
					GameObject go = Instantiate<GameObject>(coinType);
					go.transform.SetParent(sceneNode.transform);
					go.transform.position = new Vector3(RoadLines.xPosition[pos], 0.7f, z + i * 3);
					
					go = Instantiate<GameObject>(coinType);
					go.transform.SetParent(sceneNode.transform);
					go.transform.position = new Vector3(RoadLines.xPosition[pos + per], 0.7f, z + i * 3);
				}
				break;
			}
		case 2:
			{
				per = Random.Range(0, 2) == 1 ? -1 : 1;
				count = Random.Range(4, 8);
				if (per + pos < 0 || per + pos >= 6) {
					per = -per;
				}
				for (int i = 0; i < count; ++i) {
					GameObject go = Instantiate<GameObject>(coinType);
					go.transform.SetParent(sceneNode.transform);
					go.transform.position = new Vector3(RoadLines.xPosition[pos + (i % 2 == 0 ? 0 : per)], 0.7f, z + i * 3);
				}
				break;
			}
		}
	}

	
	/// <summary>
	/// Pairs a road with its crossroad; distance is the z where the whole piece ends, and Update
	/// uses it as the trigger for recycling.
	/// </summary>
	public struct RoadSegment {
		public RoadModel road;
		public CrossModel cross;
		public float distance {
			get {
				float d = road.transform.position.z + checkPointDis;
				// A road at 1035.1 with a cross ends at 1035.1 + 1000 + 35.1 = 2070.2; without a
				// cross it ends at 2035.1.
				if (cross != null) {
					d += 35.1f;
				}
				return d;
			}
		}
	}
	
}
