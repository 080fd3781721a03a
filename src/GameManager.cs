/*
 * Runs one endless round of a Unity game in which the player's group of units moves across an
 * unbounded plane while free units, monsters and items are spawned into a window of map cells
 * around the group and culled once they fall outside it. Update drives the intro zoom, slow-motion
 * and pause timing, the spawn waves, the pickups and the window scrolling. GetUnit, RemoveUnit and
 * DeleteUnit change the three dictionaries that hold every live object, and each change to the own
 * group goes through UpdateUnitData, which recomputes the group centre and ends the round when the
 * group is empty. In mode 1 a picked-up unit joins the group, and three of one type merge into the
 * next type through a coroutine; modes 2 and 3 eat the unit for points instead. A running round is
 * written to a binary file on suspend or quit and read back at the next start when the file's flag
 * is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Direction the group travels: while m_MapMove is set, Update adds this times m_MoveSpeed
	/// times deltaTime to UnitCenter each frame. InitGame resets it to right.
	/// </summary>
	public static Vector3 m_MyUnitMoveDirection = Vector3.right;
	/// <summary>
	/// Its z component is read by the monster wave in Update as a heading angle in degrees, with
	/// negative values wrapped by adding 360.
	/// </summary>
	public static Vector3 m_MyUnitMoveView = Vector3.right;
	/// <summary>
	/// InitGame sets this to 6.5 for a fresh round and Update adds 0.01 per second of scaled time,
	/// so after 100 s of play it is 7.5. It is saved and restored with a paused round.
	/// </summary>
	public static float m_MoveSpeed = 5f;
	/// <summary>
	/// Chooses what a pickup does in GetUnit: 1 joins the group and can merge, while 2 and 3 eat
	/// the unit for points, and 3 also builds toward boost mode. Start sets it from the data of
	/// unit kind 1.
	/// </summary>
	public static int m_GameMode = 1;
	public static float MAX_UNITSPEED = 15f;

	public AudioSource m_BeSurprisedSound;
	/// <summary>
	/// Time.time at which the surprised sound began fading; 0 means no fade is running.
	/// </summary>
	private float m_BeSurprisedSoundLessenTime;
	public GameObject m_BostBGM;
	public GameObject m_GameBGM;
	public GameObject m_EatBigDragonSoundSfx;
	public GameObject m_EatSmallDragonSoundSfx;
	public GameObject m_SfxUnitLink;
	public GameObject m_RemoveUnitSoundSfx;
	public GameObject m_UnitAddSoundSfx;
	public GameObject m_GetItemSoundSfx;
	public GameObject m_GamePauseBtn;

	public UIProgressBar m_BostModeBar;

	public Camera m_uiCamera;
	public Transform m_TransPointRoot;
	public GameObject m_TransPointItem;

	public static int m_KillUnit = 0;
	public static float MONSTER_SPEED = 0f;

	public UILabel m_TestLabel;
	int m_Event2_GoldType;
	int m_Event2_GoldCount;
	Dictionary<int, int> m_Event4_Unit;
	Dictionary<int, int> m_Event5_Unit;
	List<int> m_NewUnit;

	public Transform m_TransRootCam;

	/// <summary>
	/// Every set recomputes MONSTER_SPEED as 2.5 plus 0.05 per kill, so 20 kills give 3.5. Assign
	/// through this property rather than m_KillUnit so the speed follows.
	/// </summary>
	public static int KillUnit
	{
		get
		{
			return m_KillUnit;
		}
		set
		{
			m_KillUnit = value;
			MONSTER_SPEED = 2.5f + value * 0.05f;
		}
	}

	/// <summary>
	/// Set in Awake; Inst returns null before that.
	/// </summary>
	public static GameManager m_Instance = null;
	public static bool m_GameStart = false;

	public static GameManager Inst()
	{
		return m_Instance;
	}

	/// <summary>
	/// True only for mode 3. Mode 2 also eats pickups in GetUnit but returns false here.
	/// </summary>
	public bool IsEatMode()
	{
		if(m_GameMode == 3)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Time.time when the intro zoom began; 0 means no zoom is running. Update lerps the camera
	/// from the close-up pose to the full view over one second after this time.
	/// </summary>
	private float m_GameStartTime = 0f;

	public Transform m_UITopObject;
	/// <summary>
	/// Time.time before which releasing the touch does not arm slow motion; GameStart sets it one
	/// second ahead.
	/// </summary>
	private float m_ActiveTime = 0f;
	public GameObject m_ObjCapturCamera;
	/// <summary>
	/// Time.time at which the hit flash ends; Update fades m_HitSprite to zero over the 0.2 s
	/// before it.
	/// </summary>
	private float m_HitTime = 0f;
	public UISprite m_HitSprite;

	/// <summary>
	/// Screen-sized target the main camera draws into; m_MainScreenTexture shows it on the UI.
	/// </summary>
	RenderTexture m_MainRenderTexture;
	public UITexture m_MainScreenTexture;
	public Camera m_ScreenCamera;
	public UITexture m_ScreenTexture;
	/// <summary>
	/// Target of the screen camera; the screenshot reads copy its pixels into m_ScreenShotTexture.
	/// </summary>
	RenderTexture m_RenderTexture;

	bool m_CapturUIShow = false;
	public GameObject m_CapturUI;

	public Camera m_MainCamera;
	public UILabel m_GamePointLabel;
	public int m_GamePoint = 0;
	public UILabel m_GameItemLabel;
	public int m_GameItem = 0;
	public GameObject m_GameStartBtn;
	public GameObject m_GameReStartBtn;

	/// <summary>
	/// Counts pickups eaten in mode 3 while boost is off. The fifth one starts boost mode, and
	/// SetBoostMode resets this count.
	/// </summary>
	int m_Mode3_EatCont = 0;
	/// <summary>
	/// Boost length in seconds. The start time below it being 0 means boost is off.
	/// </summary>
	float m_Mode3_BoostTime = 10f;
	float m_Mode3_BoostStartTime = 0f;

	void Awake()
	{
		// Other classes reach this object through m_Instance, so it is set before anything else.
		m_Instance = this;

		m_Event4_Unit = new Dictionary<int, int>();
		m_Event5_Unit = new Dictionary<int, int>();

		m_MobCon = new Dictionary<GameObject, Player>();
		m_MonsterCon = new Dictionary<GameObject, Player>();
		m_ItemCon = new Dictionary<GameObject, ItemData>();

		m_NewUnit = new List<int>();

		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Both render textures take the screen size at load time with a 24-bit depth buffer. A
		// later resolution change does not resize them.
		m_MainRenderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		m_MainCamera.targetTexture = m_MainRenderTexture;
		m_MainScreenTexture.mainTexture = m_MainRenderTexture;

		m_RenderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		m_ScreenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		m_ScreenCamera.targetTexture = m_RenderTexture;
		m_ScreenTexture.mainTexture = m_RenderTexture;

		// The capture camera stays off except for the two frames that ScreenToTexture and
		// UserCaptureEvent enable it.
		m_ObjCapturCamera.SetActive(false);

		m_HitSprite.alpha = 0f;
		m_HitTime = 0f;

		List<GameObject> _monster = new List<GameObject>();

		// The listener is muted while the warm-up instances below are created, and restored to
		// full volume after all of them are destroyed.
		AudioListener.volume = 0f;

		// Warm-up pass: 100 of each monster prefab, 100 random items, 100 hit effects, 40 of each
		// GetItem prefab that loads and 50 of each unit in the unit table are created, then all
		// are destroyed before the first frame.
		for(int i=0;i<100;i++)
		{
			GameObject pmonster = ResourcesManager.Load("Monster2");
			GameObject pmob = FN.CreateGameObject(null, pmonster, Vector3.zero, Vector3.zero, false);
			_monster.Add(pmob);
		}

		for(int i=0;i<100;i++)
		{
			GameObject pmonster = ResourcesManager.Load("Monster1");
			GameObject pmob = FN.CreateGameObject(null, pmonster, Vector3.zero, Vector3.zero, false);
			_monster.Add(pmob);
		}

		for(int i=0;i<100;i++)
		{
			// The int RandomRange excludes its max, so this picks Item1 to Item6.
			string itemdata = string.Format("Item{0}", UnityEngine.Random.RandomRange(1, 7));
			GameObject pobj = ResourcesManager.Load(itemdata);
			GameObject pItemobj = FN.CreateGameObject(null, pobj, Vector3.zero, Vector3.zero, false);
			_monster.Add(pItemobj);
		}

		for(int i=0;i<100;i++)
		{
			GameObject pmonster = ResourcesManager.Load("Hit");
			GameObject pThis = FN.CreateGameObject(null, pmonster, Vector3.zero, Vector3.zero, false);
			_monster.Add(pThis);
		}

		for(int i=1;i<7;i++)
		{
			GameObject pobj = ResourcesManager.Load(string.Format("GetItem{0}", i));
			if(pobj != null)
			{
				for(int j=0;j<40;j++)
				{
					GameObject pmob = FN.CreateGameObject(null, pobj, Vector3.zero, Vector3.zero, false);
					_monster.Add(pmob);
				}
			}
		}

		// Unit prefabs come from DataManager.g_UnitData; names that fail to load are skipped.
		foreach (KeyValuePair<int, STRUCT_UNITDATA> item in DataManager.g_UnitData)
		{
			GameObject pobj = ResourcesManager.Load(item.Value.obj);
			if(pobj != null)
			{
				for(int j=0;j<50;j++)
				{
					GameObject pmob = FN.CreateGameObject(null, pobj, Vector3.zero, Vector3.zero, false);
					_monster.Add(pmob);
				}
			}
        }

		for(int i=0;i<_monster.Count;i++)
		{
			FN.DestroyObject(_monster[i]);
		}

		_monster.Clear();

		AudioListener.volume = 1f;

	   // Cached transform that Update moves to UnitCenter every frame.
	   m_Trans = transform;
	}

	void Start()
	{
		// The round starts with unit kind 1: its GameMode sets m_GameMode and its prefab becomes
		// the start unit. SetInitUser already calls InitGame, so the round is reset a second time
		// just below.
		int ikind = 1;
		STRUCT_UNITDATA pdata = new STRUCT_UNITDATA();
		DataManager.Inst().GetUnitData(ikind, ref pdata);
		m_GameMode = pdata.GameMode;
		SetInitUser(ikind, pdata.obj);

		InitGame(false);

		// Keeps the tween's curve so GameEndEvent can put it back on every replay.
		m_curve = m_uitextureScreenshotRotation.animationCurve;

		// The round is restored only when the save file's leading flag is true.
		if(CheckSaveGame())
		{
			StartCoroutine(SaveDataCheck());
		}
	}

	/// <summary>
	/// Sets the camera to the full-view pose around the load, then clears m_GameStartTime after the
	/// frame so Update's intro zoom does not run over the restored round.
	/// </summary>
	IEnumerator SaveDataCheck()
	{
		m_TransRootCam.localPosition = Vector3.zero;
		m_MainCamera.orthographicSize = 10f;

		LoadPauseGame();

		yield return new WaitForEndOfFrame();

		m_GameStartTime = 0f;
		m_TransRootCam.localPosition = Vector3.zero;
		m_MainCamera.orthographicSize = 10f;
	}

	void OnTriggerEnter (Collider coll)
	{
	}

	/// <summary>
	/// Any exception from the leaderboard call is swallowed.
	/// </summary>
	public void ShowReerboard()
	{
		try
		{
			GPSManager.OnShowLeaderBoard();
		}
		catch(Exception)
		{

		}
	}

	/// <summary>
	/// Picks up at most one free unit per frame: the first layer-2 entry in m_MonsterCon lying
	/// within 0.9 of any own unit goes to GetUnit. Returning right away also leaves both loops
	/// before GetUnit changes the dictionaries they walk, which would otherwise throw.
	/// </summary>
	void FindUnit()
	{
		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if (item.Key.layer != FN.LAYER_UNIT_2)
			{
				continue;
			}

			foreach (KeyValuePair<GameObject, Player> myitem in m_MobCon)
			{
				float fDist = Vector3.Distance(myitem.Value.GetPos(), pthat.GetPos());
				if (0.9f > fDist) {
					GetUnit(item.Key);
					return;
				}
			}
		}
	}

	void Update ()
	{
		// _curr is the seconds since m_GameStartTime, capped at 1. At 0.5 s the root sits at
		// (0.35, 1.5, 0) and the orthographic size is 8; at 1 s it reaches zero and 10, and the
		// timer clears.
		if(m_GameStartTime != 0f && m_GameStartTime < Time.time)
		{
			float _curr = Time.time - m_GameStartTime;
			if(_curr > 1f)
			{
				m_GameStartTime = 0f;
				_curr = 1f;
			}

			m_TransRootCam.localPosition = Vector3.Lerp(new Vector3(0.7f, 3f, 0f), Vector3.zero, _curr);
			m_MainCamera.orthographicSize = Mathf.Lerp(6f, 10f, _curr);
		}

		// The group moves whenever m_MapMove is set, even before the round starts. InitGame sets
		// the flag and the game-over path clears it.
		if(m_MapMove) UnitCenter += m_MyUnitMoveDirection * Time.deltaTime * m_MoveSpeed;
		m_Trans.localPosition = UnitCenter;

		// Truncating casts: 11.9 becomes 11 and -0.5 becomes 0. These integer positions drive
		// every spawn region and window check below.
		int pos_x = (int)UnitCenter.x;
		int pos_y = (int)UnitCenter.y;

		if(m_HitTime != 0f)
		{
			// Alpha is the fraction of the 0.2 s flash still left: with 0.1 s to go it is 0.5.
			float fpercent = (m_HitTime - Time.time) / 0.2f;

			if(fpercent < 0f)
			{
				fpercent = 0f;
				m_HitTime = 0f;
			}

			m_HitSprite.alpha = fpercent;
		}

		// Everything below runs only during a started round.
		if(m_GameStart == false) return;

		// Slow-motion watchdog: after 5 s of real (unscaled) time at timeScale 0.2 with the pause
		// panel closed, the game pauses. The exact float compare matches the literal 0.2f that
		// Update assigns.
		if(Time.timeScale == 0.2f && SceneManager.Inst().m_PauseGame.activeSelf == false)
		{
			m_TouchUpTime += Time.unscaledDeltaTime;
			if(m_TouchUpTime > 5f)
			{
				SceneManager.Inst().PauseGame();
				m_SlowTime = 0f;
			}
		}

		// A press during normal play restores full speed and cancels any pending slow motion.
		// While paused at timeScale 0, only a press on the UI object named "Input" resumes.
		if (Input.GetMouseButtonDown(0)) {
			if (SceneManager.Inst().m_PauseGame.activeSelf == false && SceneManager.Inst().IsPauseMode() == false)
			{
				Time.timeScale = 1f;
				m_SlowTime = 0f;
				m_TouchUpTime = 0f;
			}
			else if(Time.timeScale == 0f && UICamera.mRayHitObject != null && UICamera.mRayHitObject.name.Equals("Input"))
			{
				SceneManager.Inst().PlayGame();
				m_SlowTime = 0f;
			}
		}

		// Slow motion fires once m_SlowTime passes: a release at t = 10 s sets it to 10.5 s, and
		// from then on timeScale is 0.2 until the next press.
		if(Time.timeScale == 1f && m_SlowTime != 0f && m_SlowTime < Time.time)
		{
			Time.timeScale = 0.2f;
			m_TouchUpTime = 0f;
		}

		// With no finger down, touchCount is 0, so this arms on every idle frame and not only on a
		// release. The m_SlowTime == 0 test stops it from re-arming once set.
		if (Input.GetMouseButtonUp(0) || Input.touchCount == 0) {
			if(m_ActiveTime < Time.time && Time.timeScale == 1f && m_SlowTime == 0f)
			{
				m_SlowTime = Time.time + 0.5f;
			}
		}

		// One-second fade: 0.25 s after it starts the volume is 0.75. At the end the sound stops
		// and the timer clears.
		if(m_BeSurprisedSoundLessenTime != 0f)
		{
			float persent = Time.time - m_BeSurprisedSoundLessenTime;
			if (persent > 1f)
			{
				m_BeSurprisedSoundLessenTime = 0f;
				persent = 1f;

				m_BeSurprisedSound.Stop();
			}

			m_BeSurprisedSound.volume = 1f - persent;
		}

		// A held Escape acts at most every 0.5 s, and only pauses when time is not already
		// stopped.
		if (Input.GetKey(KeyCode.Escape) && m_EscapeEventTime < Time.time)
		{
			m_EscapeEventTime = Time.time + 0.5f;

			if (Time.timeScale != 0f)
				SceneManager.Inst().PauseGame();
		}

		// The bar drains over m_Mode3_BoostTime: 4 s into a 10 s boost it shows 0.6. At the end
		// the bar hides and the game music replaces the boost music.
		if(m_Mode3_BoostStartTime != 0f)
		{
			float persent = (Time.time - m_Mode3_BoostStartTime) / m_Mode3_BoostTime;
			if (persent > 1f)
			{
				persent = 1f;
				m_Mode3_BoostStartTime = 0f;
				m_BostModeBar.gameObject.SetActive(false);
				m_BostBGM.SetActive(false);
				m_GameBGM.SetActive(true);
			}

			m_BostModeBar.value = 1f - persent;
		}

		FindUnit();

		// Rebuilt every 2 s, the summon table decides only whether a unit spawns; the test label shows it.
		if(m_CheckSummonListTime < Time.time)
		{
			m_CheckSummonListTime = Time.time + 2f;
			BuildUnitList();
		}

		// A capture fires when the group's summed unit types reach the last captured total or a
		// higher unit type has appeared, at most every 5 s. GetUnit and UpGradeUnit pull
		// m_ScreenCaptureTime forward so that a change is checked soon.
		if (m_ScreenCaptureTime < Time.time)
		{
			if (m_ScreenCaptureMaxPoint <= m_UnitAddPoint || m_ScreenCaptureBestUnit < m_ScreenBestUnit)
			{
				CaptureScreen ();

				m_ScreenCaptureTime = Time.time + 5f;
				m_ScreenCaptureMaxPoint = m_UnitAddPoint;
				m_ScreenCaptureBestUnit = m_ScreenBestUnit;

				// The revive snapshot stores each unit's offset from UnitCenter and its type;
				// InitGame(true) rebuilds the group from it.
				m_ReviveData.Clear();
				foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
				{
					StReviveData pdata = new StReviveData();
					pdata.pos = item.Value.m_Trans.localPosition - UnitCenter;
					pdata.type = item.Value.m_UnitType;

					m_ReviveData.Add(pdata);
				}
			}
		}

		m_MoveSpeed += Time.deltaTime * 0.01f;

		m_GamePlayTime += Time.deltaTime;
		if (m_MonsterRegenTime < Time.time)
		{
			// Heading in degrees, wrapped into 0 to 360 when negative: -90 becomes 270.
			float fview = m_MyUnitMoveView.z;
			if (fview < 0f)
				fview += 360f;

			float rx = 0f;
			float ry = 0f;
			float rx2 = 0f;
			float ry2 = 0f;

			// 45 to 135 gives 1, 135 to 225 gives 2, 225 to 315 gives 3, and the rest give 0. Each
			// quadrant lies inside one of the half-circle ranges that the strip tests also accept,
			// so ieventdir never adds a strip on its own.
			int ieventdir = 0;

			if (fview > 45f && fview < 135f)
				ieventdir = 1;
			else if (fview >= 135f && fview < 225f)
				ieventdir = 2;
			else if (fview >= 225f && fview < 315f)
				ieventdir = 3;
			else
				ieventdir = 0;

			float _regeninterval = 1f;
			int _bosscount = 0;
			int _middlemob = 0;
			int _smallmob = 0;

			// Difficulty score: points plus two per second played. 100 points after 60 s gives
			// 220, which falls in the second tier (50 to 499): a wave every 2 s, with up to one
			// middle and two small monsters kept in each strip.
			int _eventdismob = (int)(m_GamePlayTime * 2f);
			m_EventCheckPoint = m_GamePoint + _eventdismob;

			if (m_EventCheckPoint < m_EVENT_STEP_1)
			{
				_middlemob = 0;
				_regeninterval = 2f;
				_smallmob = 1;
			}
			else if (m_EventCheckPoint < m_EVENT_STEP_2)
			{
				_regeninterval = 2f;
				_middlemob = 1;
				_smallmob = 2;
			}
			else if (m_EventCheckPoint < m_EVENT_STEP_3)
			{
				_regeninterval = 1f;
				_middlemob = 2;
				_bosscount = 1;
				_smallmob = 3;
			}
			else if (m_EventCheckPoint < m_EVENT_STEP_4)
			{
				// Tiers 4 and 5 leave _regeninterval at its initial 1 s.
				_middlemob = 2;
				_bosscount = 1;
				_smallmob = 4;
			}
			else
			{
				_bosscount = 2;
				_middlemob = 4;
				_smallmob = 4;
			}

			if (_middlemob > 0 || _smallmob > 0)
			{
				// Each heading falls in exactly two of the four half-circle tests, so every wave
				// fills two strips; at 100 degrees these are this upper strip and the left one.
				// This strip spans the window width plus 12 on each side, at y from pos_y + 18 to
				// pos_y + 22, since SCENE_VIEW_Y / 4 is integer division giving 4.
				if (ieventdir == 1 || fview >= 0f && fview < 180f)
				{
					rx = m_MapMinX - SCENE_VIEW_X;
					ry = (pos_y + SCENE_VIEW_Y);
					rx2 = m_MapMaxX + SCENE_VIEW_X;
					ry2 = (ry + SCENE_VIEW_Y / 4);

					// At most one monster of each kind is added per strip per wave, and only while
					// the strip holds fewer than the tier's target.
					if (_middlemob > 0 && MonsterCount(rx, ry, rx2, ry2, 2) < _middlemob)
						CreateMonsterRect(rx, ry, rx2, ry2, 2);

					if (_smallmob > 0 && MonsterCount(rx, ry, rx2, ry2, 1) < _smallmob)
						CreateMonsterRect(rx, ry, rx2, ry2, 1);

					// Bosses are counted across the whole map, not within the strip, so one is
					// added only while fewer than _bosscount exist anywhere.
					if(_bosscount > 0)
						CreateBossMonsterRect(rx, ry, rx2, ry2, _bosscount);
				}

				if (ieventdir == 2 || fview >= 90f && fview < 270f)
				{
					// Left strip: x from pos_x - 18 to pos_x - 12, with y across the window plus
					// 18 each way.
					rx = pos_x - SCENE_VIEW_X - SCENE_VIEW_X / 2;
					ry = (m_MapMinY - SCENE_VIEW_Y);
					rx2 = rx + SCENE_VIEW_X / 2;
					ry2 = (m_MapMaxY + SCENE_VIEW_Y);

					if (_middlemob > 0 && MonsterCount(rx, ry, rx2, ry2, 2) < _middlemob)
						CreateMonsterRect(rx, ry, rx2, ry2, 2);

					if (_smallmob > 0 && MonsterCount(rx, ry, rx2, ry2, 1) < _smallmob)
						CreateMonsterRect(rx, ry, rx2, ry2, 1);

					if(_bosscount > 0)
						CreateBossMonsterRect(rx, ry, rx2, ry2, _bosscount);
				}

				if (ieventdir == 3 || fview >= 180f && fview < 360f)
				{
					// Lower strip: y from pos_y - 22 to pos_y - 18, mirroring the upper one.
					rx = m_MapMinX - SCENE_VIEW_X;
					ry = (pos_y - SCENE_VIEW_Y - SCENE_VIEW_Y / 4);
					rx2 = m_MapMaxX + SCENE_VIEW_X;
					ry2 = (ry + SCENE_VIEW_Y / 4);

					if (_middlemob > 0 && MonsterCount(rx, ry, rx2, ry2, 2) < _middlemob)
						CreateMonsterRect(rx, ry, rx2, ry2, 2);

					if (_smallmob > 0 && MonsterCount(rx, ry, rx2, ry2, 1) < _smallmob)
						CreateMonsterRect(rx, ry, rx2, ry2, 1);

					if(_bosscount > 0)
						CreateBossMonsterRect(rx, ry, rx2, ry2, _bosscount);
				}

				if (ieventdir == 0 || fview < 90f || fview >= 270f)
				{
					// Right strip: x from pos_x + 12 to pos_x + 18, with y across the window plus
					// 9 each way.
					rx = pos_x + SCENE_VIEW_X;
					ry = (m_MapMinY - SCENE_VIEW_Y / 2);
					rx2 = rx + SCENE_VIEW_X / 2;
					ry2 = (m_MapMaxY + SCENE_VIEW_Y / 2);

					if (_middlemob > 0 && MonsterCount(rx, ry, rx2, ry2, 2) < _middlemob)
						CreateMonsterRect(rx, ry, rx2, ry2, 2);

					if (_smallmob > 0 && MonsterCount(rx, ry, rx2, ry2, 1) < _smallmob)
						CreateMonsterRect(rx, ry, rx2, ry2, 1);


					if(_bosscount > 0)
						CreateBossMonsterRect(rx, ry, rx2, ry2, _bosscount);
				}
			}

			m_MonsterRegenTime = Time.time + _regeninterval;
		}

		// Every second, one free unit is tried in each of four bands just beyond the view
		// (starting 3 units past it and one view deep). Then monsters and items past the window
		// margin on every side are culled. The int RandomRange excludes its max, so the far edge
		// of each band is never picked.
		if (m_UnitRegenTime < Time.time)
		{
			m_UnitRegenTime = Time.time + 1f;

			int rx = m_MapMinX - SCENE_VIEW_X;
			int ry = (pos_y + SCENE_VIEW_Y + 3);
			int rx2 = m_MapMaxX + SCENE_VIEW_X;
			int ry2 = (ry + SCENE_VIEW_Y);

			int rand_x = UnityEngine.Random.RandomRange(rx, rx2);
			int rand_y = UnityEngine.Random.RandomRange(ry, ry2);
			CreateUnit(rand_x, rand_y);

			rx = m_MapMinX - SCENE_VIEW_X;
			ry = (pos_y - SCENE_VIEW_Y - 3 - SCENE_VIEW_Y);
			rx2 = m_MapMaxX + SCENE_VIEW_X;
			ry2 = (ry + SCENE_VIEW_Y);

			rand_x = UnityEngine.Random.RandomRange(rx, rx2);
			rand_y = UnityEngine.Random.RandomRange(ry, ry2);
			CreateUnit(rand_x, rand_y);

			rx = pos_x + SCENE_VIEW_X + 3;
			ry = (m_MapMinY - SCENE_VIEW_Y);
			rx2 = rx + SCENE_VIEW_X;
			ry2 = (m_MapMaxY + SCENE_VIEW_Y);

			rand_x = UnityEngine.Random.RandomRange(rx, rx2);
			rand_y = UnityEngine.Random.RandomRange(ry, ry2);
			CreateUnit(rand_x, rand_y);

			rx = pos_x - SCENE_VIEW_X - 3 - SCENE_VIEW_X;
			ry = (m_MapMinY - SCENE_VIEW_Y);
			rx2 = rx + SCENE_VIEW_X;
			ry2 = (m_MapMaxY + SCENE_VIEW_Y);

			rand_x = UnityEngine.Random.RandomRange(rx, rx2);
			rand_y = UnityEngine.Random.RandomRange(ry, ry2);
			CreateUnit(rand_x, rand_y);

			DeleteMonster_LineXDown(m_MapMinX - SCENE_VIEW_X);
			DeleteMonster_LineXUp(m_MapMaxX + SCENE_VIEW_X);
			DeleteMonster_LineYDown(m_MapMinY - SCENE_VIEW_Y);
			DeleteMonster_LineYUp(m_MapMaxY + SCENE_VIEW_Y);
		}

		// When the group reaches a window edge, everything at or beyond the opposite edge is
		// culled, the window shifts by one view, and the newly uncovered column or row is filled.
		// From a window of -12 to 12, reaching x = 12 culls x <= -12, moves the window to 0 to 24
		// and fills x from 24 to 36.
		if (m_MapMaxX <= pos_x)
		{
			DeleteMonster_LineXDown(m_MapMinX);

			m_MapMinX += SCENE_VIEW_X;
			m_MapMaxX += SCENE_VIEW_X;

			int rx = m_MapMaxX;
			int ry = m_MapMinY - SCENE_VIEW_Y;
			int rx2 = m_MapMaxX + SCENE_VIEW_X;
			int ry2 = m_MapMaxY + SCENE_VIEW_Y;

			CreateMonsterList(rx, ry, rx2, ry2);
		}

		if (m_MapMinX >= pos_x)
		{
			DeleteMonster_LineXUp(m_MapMaxX);

			m_MapMinX -= SCENE_VIEW_X;
			m_MapMaxX -= SCENE_VIEW_X;

			int rx = (m_MapMinX - SCENE_VIEW_X);
			int ry = m_MapMinY - SCENE_VIEW_Y;
			int rx2 = m_MapMinX;
			int ry2 = m_MapMaxY + SCENE_VIEW_Y;

			CreateMonsterList(rx, ry, rx2, ry2);
		}

		if (m_MapMaxY <= pos_y)
		{
			DeleteMonster_LineYDown(m_MapMinY);

			m_MapMinY += SCENE_VIEW_Y;
			m_MapMaxY += SCENE_VIEW_Y;

			int rx = m_MapMinX - SCENE_VIEW_X;
			int ry = m_MapMaxY;
			int rx2 = m_MapMaxX + SCENE_VIEW_X;
			int ry2 = m_MapMaxY + SCENE_VIEW_Y;

			CreateMonsterList(rx, ry, rx2, ry2);
		}

		if (m_MapMinY >= pos_y)
		{
			DeleteMonster_LineYUp(m_MapMaxY);

			m_MapMinY -= SCENE_VIEW_Y;
			m_MapMaxY -= SCENE_VIEW_Y;

			int rx = m_MapMinX - SCENE_VIEW_X;
			int ry = (m_MapMinY - SCENE_VIEW_Y);
			int rx2 = m_MapMaxX + SCENE_VIEW_X;
			int ry2 = m_MapMinY;

			CreateMonsterList(rx, ry, rx2, ry2);
		}
	}

	void SetMode1()
	{
		m_GameMode = 1;
		InitGame();
	}

	void SetMode2()
	{
		m_GameMode = 2;
		InitGame();
	}

	/// <summary>
	/// Resets the round. revive false starts over with the single start unit and a zeroed score;
	/// revive true keeps the score and rebuilds the group from the last snapshot. Both paths first
	/// destroy every tracked object, then recentre through UpdateUnitData and put the camera back
	/// in its close-up intro pose.
	/// </summary>
	public void InitGame(bool revive = false)
	{
		// A merge still gathering belongs to the run being reset.
		if(m_UpgradeEvent != null)
		{
			StopCoroutine(m_UpgradeEvent);
			m_UpgradeEvent = null;
		}

		// Silences the surprised sound at once rather than fading it.
		m_BeSurprisedSound.volume = 0f;
		m_BeSurprisedSoundLessenTime = 0f;

		m_ActiveTime = 0f;
		m_GameStartTime = 0f;
		m_GameStart = false;

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			FN.DestroyObject(item.Key);
		}

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			FN.DestroyObject(item.Key);
		}

		foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
		{
			FN.DestroyObject(item.Key);
		}

		m_MobCon.Clear();
		m_MonsterCon.Clear();
		m_ItemCon.Clear();

		// Start-unit prefab from SetInitUser; it must be set before this runs, because the fresh
		// path instantiates it.
		GameObject pobj = m_StartUnitObject;

		if(revive == false)
		{
			m_UnitLinkPoint = 1;
			m_EventCheckPoint = 0;
			
			m_GamePoint = 0;
			m_GameItem = 0;
			m_MoveSpeed = 6.5f;

			// Goes through the property, so MONSTER_SPEED resets to 2.5.
			KillUnit = 0;

			m_ScreenCaptureMaxPoint = 0;
			m_ScreenCaptureBestUnit = m_ScreenBestUnit = 1;

			m_ReviveData.Clear();

			GameObject plobj = FN.CreateGameObject(null, pobj, Vector3.zero, Vector3.zero, false);
			plobj.layer = FN.LAYER_UNIT_1;
			Player data = plobj.GetComponent<Player>();
			data.InitMyUnit(1);
			data.m_MyUnit = true;

			m_MobCon.Add(plobj, data);

			// The start unit is the revive snapshot until Update takes one.
			StReviveData first = new StReviveData();
			first.type = data.m_UnitType;
			m_ReviveData.Add(first);

			SceneManager.Inst().ShowReviveStartBtn(true);

			// Writes a file holding only the false flag, so a later CheckSaveGame reports no round
			// to restore.
			SavePauseGame(false);
		}
		else
		{
			// Each snapshot entry becomes a new own unit at its stored position, and the snapshot
			// is then emptied. An empty snapshot leaves the group empty, and UpdateUnitData then
			// ends the round at once.
			for(int i=0;i<m_ReviveData.Count;i++)
			{
				StReviveData pdata = m_ReviveData[i];
				pobj = ResourcesManager.Load(string.Format("Unit{0}", pdata.type));
				GameObject plobj = FN.CreateGameObject(null, pobj, pdata.pos, Vector3.zero, false);
				plobj.layer = FN.LAYER_UNIT_1;
				Player data = plobj.GetComponent<Player>();
				data.InitMyUnit(pdata.type);
				data.m_MyUnit = true;

				m_MobCon.Add(plobj, data);
			}

			m_ReviveData.Clear();
		}

		// Must run before the camera and map calls below, which read the UnitCenter it sets.
		UpdateUnitData();

		m_TransCam.localPosition = UnitCenter;

		m_GameStartBtn.SetActive(true);
		m_GameReStartBtn.SetActive(false);

		m_GamePointLabel.text = string.Format("{0}", m_GamePoint);
		m_GameItemLabel.text = string.Format("{0}", m_GameItem);

		UIInputMove.m_DistAngle = 0f;
		UIInputMove.m_CurrAngle = 0f;

		m_MyUnitMoveView = Vector3.right;
		m_MyUnitMoveDirection = Vector3.right;

		m_GamePlayTime = 0f;

		m_GamePauseBtn.SetActive(true);
		m_CapturUI.SetActive(false);
		m_CapturUIShow = false;

		m_HitSprite.alpha = 0f;
		m_HitTime = 0f;

		// Update makes the next automatic capture in 5 s, and one more is started here after a 1 s
		// delay.
		m_ScreenCaptureTime = Time.time + 5f;
		CaptureScreen(1f);

		m_AddUnit = 0;
		m_NewUnit.Clear();
		// The summon table is rebuilt right here, then by Update every 2 s from 5 s on.
		m_CheckSummonListTime = Time.time + 5f;

		m_Event2_GoldType = 0;
		m_Event2_GoldCount = 0;
		m_Event4_Unit.Clear();
		m_Event5_Unit.Clear();
		// Event condition type 2 compares against this value. UpdateUnitData moves it to another
		// type once no own unit has the start type.
		m_CheckStartUnit = m_StartUnit;
		BuildUnitList();

		m_TransCam.localPosition = UnitCenter;
		m_Mode3_EatCont = 0;
		m_BostModeBar.gameObject.SetActive(false);
		m_Mode3_BoostStartTime = 0f;

		// Intro pose that Update's zoom starts from once GameStart sets m_GameStartTime.
		m_TransRootCam.localPosition = new Vector3(0.7f, 3f, 0f);
		m_MainCamera.orthographicSize = 6f;

		m_GameItemLabel.text = string.Format("{0}", m_GameItem);

		_uitextureScreenshot.gameObject.SetActive(true);
		m_MapMove = true;

		MapManager.Inst().InitMapPos();
	}

	/// <summary>
	/// Walks a grid of STEP_X by STEP_Y cells (6 by 9). Each cell gets a free unit with 50% odds,
	/// then a separate roll in CreateMonster.
	/// </summary>
	void CreateMonsterList(int sx, int sy, int ex, int ey)
	{
		// Cells start at sx and sy and step while below ex and ey, so a 24 by 18 region gives 4 by
		// 2 = 8 cells. A point at ex or ey is never a cell corner.
		for ( int x = sx; x < ex; x += STEP_X)
		{
			for ( int y = sy; y < ey; y += STEP_Y)
			{
				if(UnityEngine.Random.RandomRange(0, 100) < 50)
				{
					continue;
				}

				CreateUnit(x, y);
			}
		}

		for ( int x = sx; x < ex; x += STEP_X)
		{
			for ( int y = sy; y < ey; y += STEP_Y)
			{
				CreateMonster(x, y, 1);
			}
		}
	}

	GameObject m_StartUnitObject = null;
	int m_StartUnit = 0;
	int m_CheckStartUnit = 0;
	/// <summary>
	/// Loads the start unit's prefab by name, falling back to Unit1 when it does not load. It
	/// records the type for event checks, then resets the round.
	/// </summary>
	public void SetInitUser(int unit, string unitObj)
	{
		m_StartUnitObject = ResourcesManager.Load(unitObj);
		if(m_StartUnitObject == null)
		{
			m_StartUnitObject = ResourcesManager.Load("Unit1");
		}
		m_StartUnit = unit;

		InitGame();
	}

	public void UserCapture()
	{
		StartCoroutine(UserCaptureEvent());
	}

	/// <summary>
	/// Waits one frame and lets the capture camera render across two end-of-frame points. It then
	/// copies the capture render texture into the screenshot texture and hands that to the Android
	/// share intent. ReadPixels reads from RenderTexture.active, which is why it is set first and
	/// cleared after.
	/// </summary>
	IEnumerator UserCaptureEvent()
	{
		yield return 0;
		m_ObjCapturCamera.SetActive(true);

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		m_ObjCapturCamera.SetActive(false);

		RenderTexture.active = m_RenderTexture;
		m_ScreenShotTexture.ReadPixels(new Rect(0, 0, m_RenderTexture.width, m_RenderTexture.height), 0, 0);
		_uitextureScreenshot.mainTexture = m_ScreenShotTexture;

		RenderTexture.active = null;

		// Apply uploads the pixels just read so the UI texture shows them.
		m_ScreenShotTexture.Apply();

		AndroidSocialGate.StartShareIntent(string.Empty, "-", m_ScreenShotTexture, string.Empty);
	}

	private List<SummonUnit> m_SummonList;
	/// <summary>
	/// One unit type's weighted band in the summon table, covering minrate up to but not including
	/// maxrate.
	/// </summary>
	class SummonUnit
	{
		public int unit;
		public int minrate;
		public int maxrate;
	}

	/// <summary>
	/// Sum of all weights, which is the end of the last band.
	/// </summary>
	int m_UnitMaxRate;

	/// <summary>
	/// Every unit the save data lists gets its GenRate, then every event whose conditions all pass
	/// adds its Event_Value to its Event_Unit, creating the entry if needed. Weights are laid end
	/// to end: weights 10, 5 and 3 give bands 0 to 10, 10 to 15 and 15 to 18, and m_UnitMaxRate 18.
	/// </summary>
	public void BuildUnitList()
	{
		if(m_SummonList == null) m_SummonList = new List<SummonUnit>();
		m_SummonList.Clear();

		Dictionary<int, int> list = new Dictionary<int, int>();

		for(int i=0;i<SaveDataManager.m_UnitData.m_Unit.Count;i++)
		{
			int iUnit = SaveDataManager.m_UnitData.m_Unit[i];
			STRUCT_UNITDATA pdata = new STRUCT_UNITDATA();
			DataManager.Inst().GetUnitData(iUnit, ref pdata);
			// Dictionary.Add throws if the save data lists a unit id twice.
			list.Add(iUnit, pdata.GenRate);
		}

		// Hour checks use UTC shifted by a fixed nine hours, whatever the device's time zone.
		DateTime pTime = DateTime.UtcNow.AddHours(9);

		for(int i=0;i<DataManager.g_EventData.Count;i++)
		{
			STRUCT_EVENTDATA prate = DataManager.g_EventData[i];

			bool bpass = true;

			for(int j=0;j<prate.EventType.Length;j++)
			{
				int type = prate.EventType[j];
				int parm1 = prate.EventParm1[j];
				int parm2 = prate.EventParm2[j];

				if(type == 1) //시간대
				{
					// With parm1 < parm2, the hour must lie in parm1 to parm2 inclusive. Otherwise
					// the window wraps past midnight and only hours strictly between parm2 and
					// parm1 fail: parm1 22 and parm2 3 pass at 23 and at 2 but not at 10.
					if(parm1 < parm2)
					{
						if(pTime.Hour < parm1 || pTime.Hour > parm2)
						{
							bpass = false;
							break;
						}
					}
					else
					{
						if(pTime.Hour < parm1 && pTime.Hour > parm2)
						{
							bpass = false;
							break;
						}
					}
				}
				else if(type == 2) //시작유닛
				{
					// The start unit type tracked in m_CheckStartUnit must equal parm1.
					if(m_CheckStartUnit != parm1)
					{
						bpass = false;
						break;
					}
				}
				else if(type == 3) //획득유닛
				{
					// GetUnit's current same-type item streak must be of item type parm1 and at
					// least parm2 long.
					if(m_Event2_GoldType != parm1 || m_Event2_GoldCount < parm2)
					{
						bpass = false;
						break;
					}
				}
				else if(type == 4) //합성유닛
				{
					// At least parm2 units of type parm1 must have joined the group or been made
					// by a merge this round.
					if(m_Event4_Unit.ContainsKey(parm1) == false || m_Event4_Unit[parm1] < parm2)
					{
						bpass = false;
						break;
					}
				}
				else if(type == 5) //먹힌 유닛
				{
					// At least parm2 units of type parm1 must have been eaten this round in modes
					// 2 or 3.
					if(m_Event5_Unit.ContainsKey(parm1) == false || m_Event5_Unit[parm1] < parm2)
					{
						bpass = false;
						break;
					}
				}
				else if(type == 6) //누적시간
				{
					// Requires at least parm1 whole seconds played. The next condition requires at
					// least parm1 items picked up.
					int _sec = (int) m_GamePlayTime;
					if(_sec < parm1)
					{
						bpass = false;
						break;
					}
				}
				else if(type == 7) //누적획득
				{
					if(m_GameItem < parm1)
					{
						bpass = false;
						break;
					}
				}
				else
				{
					// An unrecognised type stops the checks with bpass unchanged, so any
					// conditions after it are ignored and the event applies if the earlier ones
					// passed.
					break;
				}
			}

			if(bpass == true)
			{
				if(list.ContainsKey(prate.Event_Unit))
				{
					list[prate.Event_Unit] += prate.Event_Value;
				}
				else
				{
					list.Add(prate.Event_Unit, prate.Event_Value);
				}
			}
		}

		m_UnitMaxRate = 0;

		string log = string.Empty;

		// Band order follows the dictionary's enumeration order. The log lists each unit with its
		// weight for the test label.
		foreach (KeyValuePair<int, int> item in list)
		{
			SummonUnit summon = new SummonUnit();
			summon.unit = item.Key;
			summon.minrate = m_UnitMaxRate;
			m_UnitMaxRate += item.Value;
			summon.maxrate = m_UnitMaxRate;

			log += string.Format("{0}({1})", item.Key, item.Value);

			m_SummonList.Add(summon);
		}

		m_TestLabel.text = log;
	}

	/// <summary>
	/// Starts play around the current UnitCenter: the map window is set to one view on each side of
	/// it (24 by 36 units), and the four regions just outside it are seeded, 48 cells in all.
	/// restart skips the intro zoom and jumps straight to the full view.
	/// </summary>
	public void GameStart(bool restart = false)
	{
		// Slow motion cannot arm during the first second.
		m_ActiveTime = Time.time + 1f;

		if(restart == false)
		{
			m_GameStartTime = Time.time;
		}
		else
		{
			m_GameStartTime = 0f;
			m_TransRootCam.localPosition = Vector3.zero;
			m_MainCamera.orthographicSize = 10f;
		}

		int pos_x = (int)UnitCenter.x;
		int pos_y = (int)UnitCenter.y;
		int view_x = SCENE_VIEW_X;
		int view_y = SCENE_VIEW_Y;

		m_MapMinX = pos_x - view_x;
		m_MapMinY = pos_y - view_y;
		m_MapMaxX = pos_x + view_x;
		m_MapMaxY = pos_y + view_y;

		CreateMonsterList(m_MapMinX, m_MapMaxY, m_MapMaxX, m_MapMaxY + SCENE_VIEW_Y);
		CreateMonsterList(m_MapMinX, m_MapMinY - SCENE_VIEW_Y, m_MapMaxX, m_MapMinY);
		CreateMonsterList(m_MapMaxX, m_MapMinY - SCENE_VIEW_Y, m_MapMaxX + SCENE_VIEW_X, m_MapMaxY + SCENE_VIEW_Y);
		CreateMonsterList(m_MapMinX - SCENE_VIEW_X, m_MapMinY - SCENE_VIEW_Y, m_MapMinX, m_MapMaxY + SCENE_VIEW_Y);

		m_GameStart = true;
		m_GameStartBtn.SetActive(false);
	}

	/// <summary>
	/// Culls every monster or free unit, and every item, at x &gt;= maxx. Objects are gathered
	/// first and destroyed after the loop, because removing from a dictionary while enumerating it
	/// throws. Monsters get RemoveUnit(false, 0) before destruction; items are destroyed with no
	/// such call.
	/// </summary>
	void DeleteMonster_LineXUp(float maxx)
	{
		List<GameObject> _remove = new List<GameObject>();

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			if(item.Value.GetPos().x >= maxx)
			{
				item.Value.RemoveUnit(false, 0);
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			FN.DestroyObject(_remove[i]);
			m_MonsterCon.Remove(_remove[i]);
		}

		_remove.Clear();

		foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
		{
			if(item.Value.GetPos().x >= maxx)
			{
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			m_ItemCon.Remove(_remove[i]);
			FN.DestroyObject(_remove[i]);
		}
	}

	/// <summary>
	/// Same as DeleteMonster_LineXUp, for x &lt;= minx.
	/// </summary>
	void DeleteMonster_LineXDown(float minx)
	{
		List<GameObject> _remove = new List<GameObject>();

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			if(item.Value.GetPos().x <= minx)
			{
				item.Value.RemoveUnit(false, 0);
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			FN.DestroyObject(_remove[i]);
			m_MonsterCon.Remove(_remove[i]);
		}

		_remove.Clear();

		foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
		{
			if(item.Value.GetPos().x <= minx)
			{
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			m_ItemCon.Remove(_remove[i]);
			FN.DestroyObject(_remove[i]);
		}
	}

	/// <summary>
	/// Same as DeleteMonster_LineXUp, for y &gt;= maxy.
	/// </summary>
	void DeleteMonster_LineYUp(float maxy)
	{
		List<GameObject> _remove = new List<GameObject>();

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			if(item.Value.GetPos().y >= maxy)
			{
				item.Value.RemoveUnit(false, 0);
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			FN.DestroyObject(_remove[i]);
			m_MonsterCon.Remove(_remove[i]);
		}

		_remove.Clear();

		foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
		{
			if(item.Value.GetPos().y >= maxy)
			{
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			m_ItemCon.Remove(_remove[i]);
			FN.DestroyObject(_remove[i]);
		}
	}

	/// <summary>
	/// Same as DeleteMonster_LineXUp, for y &lt;= miny.
	/// </summary>
	void DeleteMonster_LineYDown(float miny)
	{
		List<GameObject> _remove = new List<GameObject>();

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			if(item.Value.GetPos().y <= miny)
			{
				item.Value.RemoveUnit(false, 0);
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			FN.DestroyObject(_remove[i]);
			m_MonsterCon.Remove(_remove[i]);
		}

		_remove.Clear();

		foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
		{
			if(item.Value.GetPos().y <= miny)
			{
				_remove.Add(item.Key);
			}
		}

		for(int i=0;i<_remove.Count;i++)
		{
			m_ItemCon.Remove(_remove[i]);
			FN.DestroyObject(_remove[i]);
		}
	}

	/// <summary>
	/// The roll is an int from 1 to m_UnitMaxRate - 1, so with bands 0 to 10 and 10 to 15 the first
	/// band wins on 9 of the 14 values. A miss returns null and no unit is made.
	/// </summary>
	GameObject GetUnit(ref int type)
	{
		int returnType = -1;

		int irand = UnityEngine.Random.RandomRange(1, m_UnitMaxRate);

		for(int i=0;i<m_SummonList.Count;i++)
		{
			SummonUnit punit = m_SummonList[i];

			if(punit.minrate <= irand && punit.maxrate > irand)
			{
				returnType = punit.unit;
				break;
			}
		}

		if(returnType == -1)
		{
			return null;
		}

		// The type comes from the item count: _ctype = 1 + m_GameItem / 20, capped at 14; _maxtype
		// = _ctype + 2, capped at 16; and the int Random.Range excludes its max. At 0 items the
		// type is 1 or 2, at 45 items 3 or 4, and from 260 items on 14 or 15.
		type = returnType = 1;
		int _ctype = m_GameItem / 20;
		int _maxtype = _ctype;
		_ctype = 1 + _ctype;
		if(_ctype > 14) _ctype = 14;
		_maxtype = _ctype + 2;
		if(_maxtype > 16) _maxtype = 16;

		type = returnType = UnityEngine.Random.Range(_ctype, _maxtype);

		return ResourcesManager.Load(string.Format("Unit{0}", returnType));
	}

	/// <summary>
	/// Jitters the point by up to 3 in x and 6 in y (the float RandomRange includes both ends). It
	/// asks GetUnit for a type and prefab, then registers the free unit on layer 2 in m_MonsterCon,
	/// where FindUnit and pickups look for it.
	/// </summary>
	void CreateUnit(float px, float py)
	{
		px += UnityEngine.Random.RandomRange(RANDOM_MIN_X, RANDOM_MAX_X);
		py += UnityEngine.Random.RandomRange(RANDOM_MIN_Y, RANDOM_MAX_Y);

		int itype = 0;
		GameObject pobj = GetUnit(ref itype);

		if(pobj == null)
		{
			return;
		}

		GameObject plobj = FN.CreateGameObject(null, pobj, new Vector3(px, py, 0f), Vector3.zero, false);
		plobj.layer = FN.LAYER_UNIT_2; 
		Player data = plobj.GetComponent<Player>();

		data.m_MyUnit = false;
		data.InitUser(itype);

		m_MonsterCon.Add(plobj, data);
	}

	/// <summary>
	/// Plays at full volume while a monster targets the group; once none does, Update fades it out.
	/// </summary>
	void SetBeSurprisedSound(bool mode)
	{
		if(mode)
		{
			m_BeSurprisedSoundLessenTime = 0f;
			m_BeSurprisedSound.volume = 1f;
			if(m_BeSurprisedSound.isPlaying == false) m_BeSurprisedSound.Play();
		}
		else if(m_BeSurprisedSound.isPlaying && m_BeSurprisedSoundLessenTime == 0f && CheckIsTargetUser() == false)
		{
			m_BeSurprisedSoundLessenTime = Time.time;
		}
	}

	/// <summary>
	/// Only mode 1 reacts: it starts or fades the alarm and switches escape mode on every own unit.
	/// </summary>
	public void SetTargetUser(bool _mode)
	{
		if(m_GameMode != 1 ) return;

		SetBeSurprisedSound(_mode);

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			Player pthat = item.Value;

			if(pthat.m_MyUnit == false)
			{
				continue;
			}

			pthat.EscapeMode(_mode);
		}
	}

	/// <summary>
	/// Mode 1 only: switches chase mode on the own units.
	/// </summary>
	public void SetChaseUser(bool _mode)
	{
		if(m_GameMode != 1 ) return;
		
		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			Player pthat = item.Value;

			if(pthat.m_MyUnit == false)
			{
				continue;
			}

			pthat.ChaseMode(_mode);
		}
	}

	/// <summary>
	/// True when any monster holds a target; entries with m_Monster 0 are skipped.
	/// </summary>
	bool CheckIsTargetUser()
	{
		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if(pthat.m_Monster == 0)
			{
				continue;
			}

			if(pthat.m_TargetMob != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Clearance test for placing something of radius size: false if any monster lies closer than
	/// its m_Size + size + 0.05. Entries with m_Monster 0 never block.
	/// </summary>
	bool CheckIsCreateMonster(float posx, float posy, float size)
	{
		Vector3 pos = new Vector3(posx, posy);

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if(pthat.m_Monster == 0) continue;

			Vector3 stat = pthat.GetPos();

			float dist = Vector3.Distance(stat, pos);

			if ( dist < pthat.m_Size + size + 0.05f)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns the first layer-2 unit, in dictionary order, whose distance is under the two sizes
	/// plus find; this is not necessarily the nearest one.
	/// </summary>
	public Player FindUnit(Vector3 mypos, float size, float find)
	{
		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if(item.Key.layer != FN.LAYER_UNIT_2)
			{
				continue;
			}

			float dist = Vector3.Distance(mypos, pthat.GetPos());

			if ( dist < pthat.m_Size + size + find)
			{
				return pthat;
			}
		}

		return null;
	}

	/// <summary>
	/// True when pos lies within 12 in x and 16 in y of the camera, edges included.
	/// </summary>
	public bool IsMSGEvent(Vector3 pos)
	{
		Vector3 dist = m_TransCam.localPosition - pos;

		if(dist.x > 12f || dist.x < -12f || dist.y > 16f || dist.y < -16f)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// A narrower box: within 8 in x (12 - 4) and 11 in y (18 - 7) of the camera, edges included.
	/// </summary>
	public bool InCamView(Vector3 pos)
	{
		Vector3 dist = m_TransCam.localPosition - pos;

		if(dist.x > SCENE_VIEW_X - 4f || dist.x < -SCENE_VIEW_X + 4f || dist.y > SCENE_VIEW_Y - 7f || dist.y < -SCENE_VIEW_Y + 7f)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Like FindUnit, but for monsters of kind 1 or 2; kind 3 is never returned.
	/// </summary>
	public Player FindMonster(Vector3 mypos, float size, float find)
	{
		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if(pthat.m_Monster != 1 && pthat.m_Monster != 2)
			{
				continue;
			}

			float dist = Vector3.Distance(mypos, pthat.GetPos());

			if ( dist < pthat.m_Size + size + find)
			{
				return pthat;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first own unit in range, skipping units in boost mode; the result is that unit
	/// or null.
	/// </summary>
	public Player FindUnitTarget(Vector3 monsterpos, float size, float find)
	{
		Player target = null;

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			Player pthat = item.Value;

			if(pthat.m_BoostMode)
			{
				continue;
			}

			float dist = Vector3.Distance(pthat.GetPos(), monsterpos);

			if ( dist < (pthat.m_Size + size + find) )
			{
				return pthat;
			}
		}

		return target;
	}

	/// <summary>
	/// Adds at most one Monster3 on layer 5, and only while fewer than maxcount kind-3 monsters
	/// exist anywhere. It tries five random points in the rectangle, uses the first with 3 units of
	/// clearance, and gives up after five misses.
	/// </summary>
	void CreateBossMonsterRect(float sx, float sy, float ex, float ey, int maxcount)
	{
		int _count = 0;
		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if(pthat.m_Monster != 3)
			{
				continue;
			}

			_count++;
		}

		if(_count >= maxcount) return;

		for(int i=0;i<5;i++)
		{
			float rand_x = UnityEngine.Random.RandomRange(sx, ex);
			float rand_y = UnityEngine.Random.RandomRange(sy, ey);

			if(CheckIsCreateMonster(rand_x, rand_y, 3f))
			{
				GameObject pobj = ResourcesManager.Load("Monster3");

				GameObject plobj = FN.CreateGameObject(null, pobj, new Vector3(rand_x, rand_y, 0f), Vector3.zero, false);
				plobj.layer = FN.LAYER_UNIT_5; 
				Player data = plobj.GetComponent<Player>();

				data.InitMonster();

				m_MonsterCon.Add(plobj, data);

				return;
			}
		}
	}

	/// <summary>
	/// Picks one anchor in the rectangle, then tries five points around it. The int RandomRange(-2,
	/// 2) gives -2 to 1, so offsets are -6, -3, 0 or 3 on each axis, and points can fall outside
	/// the rectangle. Type 1 makes Monster1 on layer 3 with a random spin; any other type makes
	/// Monster2 on layer 4.
	/// </summary>
	void CreateMonsterRect(float sx, float sy, float ex, float ey, int type)
	{
		float rand_x = UnityEngine.Random.RandomRange(sx, ex);
		float rand_y = UnityEngine.Random.RandomRange(sy, ey);

		for(int i=0;i<5;i++)
		{
			float pos_x = rand_x + UnityEngine.Random.RandomRange(-2, 2) * 3f;
			float pos_y = rand_y + UnityEngine.Random.RandomRange(-2, 2) * 3f;

			if(CheckIsCreateMonster(pos_x, pos_y, 3f))
			{
				GameObject pobj = null;

				if(type == 1)
				{
					pobj = ResourcesManager.Load("Monster1");

					GameObject plobj = FN.CreateGameObject(null, pobj, new Vector3(pos_x, pos_y, 0f), new Vector3(0f, 0f, UnityEngine.Random.RandomRange(0, 360)), false);
					plobj.layer = FN.LAYER_UNIT_3; 
					Player data = plobj.GetComponent<Player>();

					data.InitMonster();

					m_MonsterCon.Add(plobj, data);
				}
				else
				{
					pobj = ResourcesManager.Load("Monster2");

					GameObject plobj = FN.CreateGameObject(null, pobj, new Vector3(pos_x, pos_y, 0f), Vector3.zero, false);
					plobj.layer = FN.LAYER_UNIT_4; 
					Player data = plobj.GetComponent<Player>();

					data.InitMonster();

					m_MonsterCon.Add(plobj, data);
				}

				return;
			}
		}
	}

	/// <summary>
	/// Counts monsters of the given kind inside the rectangle, edges included.
	/// </summary>
	int MonsterCount(float sx, float sy, float ex, float ey, int type)
	{
		int count = 0;

		foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
		{
			Player pthat = item.Value;

			if(pthat.m_Monster != type)
			{
				continue;
			}

			Vector3 pos = pthat.GetPos();

			if(pos.x >= sx && pos.x <= ex && pos.y >= sy && pos.y <= ey)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Places at most one item near the cell corner: a tier-based chance gate, then a spot check,
	/// then an item roll. The item chance falls from 70% in the first tier to 30% in the last, so a
	/// first-tier cell yields an item about 41% × 70%, roughly 29%, of the time.
	/// </summary>
	void CreateMonster(float px, float py, int type)
	{
		int _createpercent = 40;

		if(m_EventCheckPoint < m_EVENT_STEP_1)
		{
			_createpercent = 40;
		}
		else if(m_EventCheckPoint < m_EVENT_STEP_2)
		{
			_createpercent = 45;
		}
		else if(m_EventCheckPoint < m_EVENT_STEP_3)
		{
			_createpercent = 50;
		}
		else if(m_EventCheckPoint < m_EVENT_STEP_4)
		{
			_createpercent = 55;
		}
		else
		{
			_createpercent = 60;
		}

		// Rolls of 0.._createpercent continue, so 40 means 41 of 100 outcomes.
		if(UnityEngine.Random.RandomRange(0, 100) > _createpercent)
		{
			return;
		}

		// STEP_X - 2 is promoted to float, so the offset runs from -1 to 4 in x and from -1 to 7
		// in y, both ends included.
		float rand_x = px + UnityEngine.Random.RandomRange(-1f, STEP_X - 2);
		float rand_y = py + UnityEngine.Random.RandomRange(-1f, STEP_Y - 2);

		// If the random spot is crowded, the cell corner itself is tried; if that is crowded too,
		// nothing is placed.
		if(CheckIsCreateMonster(rand_x, rand_y, 2.5f) == false)
		{
			if(CheckIsCreateMonster(px, py, 2.5f) == false)
			{
				return;
			}

			rand_x = px;
			rand_y = py;
		}

		GameObject pobj = null;

		int _itempercent = 30;

		if(m_EventCheckPoint < m_EVENT_STEP_1)
		{
			_itempercent = 70;
		}
		else if(m_EventCheckPoint < m_EVENT_STEP_2)
		{
			_itempercent = 60;
		}
		else if(m_EventCheckPoint < m_EVENT_STEP_3)
		{
			_itempercent = 50;
		}
		else if(m_EventCheckPoint < m_EVENT_STEP_4)
		{
			_itempercent = 40;
		}
		else
		{
			_itempercent = 30;
		}

		if(UnityEngine.Random.RandomRange(0, 100) < _itempercent)
		{
			string itemdata = string.Format("Item{0}", UnityEngine.Random.RandomRange(1, 7));
			pobj = ResourcesManager.Load(itemdata);

			GameObject pItemobj = FN.CreateGameObject(null, pobj, new Vector3(rand_x, rand_y, 0f), Vector3.zero, false);
			// Only an item that was actually created is tracked.
			if(pItemobj != null)
			{
				ItemData data = pItemobj.GetComponent<ItemData>();
				m_ItemCon.Add(pItemobj, data);
			}
		}
	}

	/// <summary>
	/// After _time seconds, shows the restart button and the last capture. The capture render
	/// texture is copied into the screenshot texture, which is then shown and tweened from 0 to 32
	/// degrees over 0.5 s with the curve saved in Start.
	/// </summary>
	IEnumerator GameEndEvent(float _time)
	{
		yield return new WaitForSeconds(_time);
		m_GameReStartBtn.SetActive(true);

		RenderTexture.active = m_RenderTexture;
		m_ScreenShotTexture.ReadPixels(new Rect(0, 0, m_RenderTexture.width, m_RenderTexture.height), 0, 0);
		_uitextureScreenshot.mainTexture = m_ScreenShotTexture;
		RenderTexture.active = null;
		m_ScreenShotTexture.Apply();
		
		_uitextureScreenshot.gameObject.SetActive(true);
		_uitextureScreenshot.transform.localEulerAngles = Vector3.zero;

		m_uitextureScreenshotRotation.enabled = true;
		m_uitextureScreenshotRotation.ResetToBeginning();

		m_uitextureScreenshotRotation.duration = 0.5f;
		m_uitextureScreenshotRotation.from = Vector3.zero;
		m_uitextureScreenshotRotation.animationCurve = m_curve;
		m_uitextureScreenshotRotation.callWhenFinished = string.Empty;

		m_uitextureScreenshotRotation.to = new Vector3(0, 0, 32);
		m_CapturUI.SetActive(true);
	}

	/// <summary>
	/// Recomputes group values from m_MobCon: m_UnitAddPoint is the sum of unit types (types 2, 2
	/// and 3 give 7), m_UnitLinkPoint is the floored sum of link points, and UnitCenter is the mean
	/// position. When the group is empty, it runs the end of the round instead.
	/// </summary>
	void UpdateUnitData()
	{
		Vector3 totalPos = Vector3.zero;
		Vector3 farPos = Vector3.zero;
		Vector3 nearPos = Vector3.zero;

		bool bFar = false;
		bool bNear = false;

		bool bStart = false;

		float fLinkpoint = 0;
		m_UnitAddPoint = 0;

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			Vector3 lpos = item.Value.GetPos();
			m_UnitAddPoint += item.Value.m_UnitType;

			if(item.Value.m_UnitType == m_CheckStartUnit)
			{
				bStart = true;
			}

			fLinkpoint += item.Value.m_LinkPoint;

			totalPos += lpos;

			// Far and near are judged by distance from the world origin, not from the centre.
			// UnitDistance then takes the larger of their distances to the centre, at least 1:
			// units at (0,0), (2,0) and (4,0) give centre (2,0) and distance 2.
			if(bFar == false || farPos.sqrMagnitude < lpos.sqrMagnitude)
			{
				farPos = lpos;
				bFar = true;
			}

			if(bNear == false || nearPos.sqrMagnitude > lpos.sqrMagnitude)
			{
				nearPos = lpos;
				bNear = true;
			}
		}

		m_UnitLinkPoint = (int)Mathf.Floor(fLinkpoint);

		// When no own unit still has the tracked start type, the first unit in enumeration order
		// takes over for event condition type 2.
		if(bStart == false)
		{
			foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
			{
				m_CheckStartUnit = item.Value.m_UnitType;
				break;
			}
		}

		if(m_MobCon.Count > 0)
		{
			UnitCenter = totalPos / m_MobCon.Count;

			float fRangge1 = Vector3.Distance(UnitCenter, farPos);
			float fRangge2 = Vector3.Distance(UnitCenter, nearPos);
			UnitDistance = Mathf.Max(fRangge1, fRangge2);

	        if(UnitDistance < 1f)
	        {
	        	UnitDistance = 1f;
	        }
		}
		else
		{
			// Game over: the alarm and map stop, the end screen shows after 0.2 s, and the
			// new-unit scene opens if any types were first seen this round. The items are banked
			// as gold, the score is posted and stored, and the pause file is marked empty so the
			// round is not restored.
			SetBeSurprisedSound(false);
			m_MapMove = false;
			m_GameStart = false;
			StartCoroutine (GameEndEvent(0.2f));
			m_GamePauseBtn.SetActive(false);

			if(m_NewUnit.Count > 0)
			{
				NewUnitScene.Inst().BuildNewUnit(m_NewUnit, 1);
				SceneManager.Inst().GoNewUnitSCene();
			}
			SaveDataManager.m_UnitData.AddGold(m_GameItem);

            // A failure to post the score is ignored, so the local save below still runs.
            try
            {
                GPSManager.UpdateScore(m_GamePoint);
            }
            catch (Exception)
            {

            }

			SaveDataManager.m_UnitData.UpdateScore(m_GamePoint);
			SaveDataManager.SaveData();

			SavePauseGame(false);
		}
	}

	void LateUpdate()
	{
		// The camera follows UnitCenter one unit back in z. The step is deltaTime × 10, capped at
		// 1: at 30 fps a third of the gap closes each frame, and within 0.01 it snaps into place.
		float fpercent = Time.deltaTime * 10f;
		if(fpercent > 1f) fpercent = 1f;

		float _dist = Vector3.Distance(m_TransCam.localPosition, UnitCenter - Vector3.forward);

		if(_dist < 0.01f)
		{
			m_TransCam.localPosition = UnitCenter - Vector3.forward;
		}
		else
		{
			m_TransCam.localPosition = Vector3.Lerp(m_TransCam.localPosition, UnitCenter - Vector3.forward, fpercent);
		}
	}

	/// <summary>
	/// Removes a tracked object and always plays its removal effect. For an own unit it also
	/// recomputes the group, which ends the round if that was the last unit, and starts the 0.2 s
	/// hit flash. Objects not tracked are ignored.
	/// </summary>
	public void DeleteUnit(GameObject UnitObj, bool myunit, int attacktype)
	{
		if(myunit)
		{
			if(m_MobCon.ContainsKey(UnitObj) == false)
			{
				return;
			}

			m_MobCon[UnitObj].RemoveUnit(true, attacktype);

			FN.DestroyObject(UnitObj);
			m_MobCon.Remove(UnitObj);
			UpdateUnitData();

			m_HitTime = Time.time + 0.2f;
		}
		else
		{
			if(m_MonsterCon.ContainsKey(UnitObj) == false)
			{
				return;
			}

			m_MonsterCon[UnitObj].RemoveUnit(true, attacktype);

			FN.DestroyObject(UnitObj);
			m_MonsterCon.Remove(UnitObj);
		}


	}

	public void PlayEating(GameObject UnitObj)
	{
		if(m_MonsterCon.ContainsKey(UnitObj))
		{
			m_MonsterCon[UnitObj].Eating();
		}
	}

	/// <summary>
	/// Like DeleteUnit, except removesfx chooses whether the effect and the hit flash play. Merges
	/// pass false so that consumed units leave quietly.
	/// </summary>
	public void RemoveUnit(GameObject UnitObj, bool myunit, int attacktype, bool removesfx = true)
	{
		if(myunit)
		{
			if(m_MobCon.ContainsKey(UnitObj) == false)
			{
				return;
			}

			m_MobCon[UnitObj].RemoveUnit(removesfx, attacktype);

			FN.DestroyObject(UnitObj);
			m_MobCon.Remove(UnitObj);
			UpdateUnitData();
			if(removesfx) m_HitTime = Time.time + 0.2f;
		}
		else
		{
			if (m_MonsterCon.ContainsKey(UnitObj) == false)
			{
				return;
			}

			m_MonsterCon[UnitObj].RemoveUnit(removesfx, attacktype);

			FN.DestroyObject(UnitObj);
			m_MonsterCon.Remove(UnitObj);

			// A kill counts when it plays its effect; a unit used up by a merge does not.
			if(removesfx)
			{
				KillUnit ++;
			}
		}
	}

	/// <summary>
	/// Starts a 10 s boost: every own unit gets boost mode, the eat counter resets, the drain bar
	/// appears, and the boost music replaces the game music if it is not already on. Update ends
	/// the boost.
	/// </summary>
	void SetBoostMode()
	{
		m_Mode3_BoostStartTime = Time.time;
		m_Mode3_BoostTime = 10f;

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			item.Value.SetBoostMode(m_Mode3_BoostTime);
		}

		m_Mode3_EatCont = 0;
		m_BostModeBar.gameObject.SetActive(true);

		if(m_BostBGM.active == false)
		{
			m_BostBGM.SetActive(true);
			m_GameBGM.SetActive(false);
		}
	}

	float m_lastRemoveUnitSoundSfxTime = 0f;
	/// <summary>
	/// Removals on the monster side make a sound only for attack layers 4 and 5; removals of own
	/// units always qualify. Sounds are throttled to one per 0.1 s: layer 4 plays the small eat
	/// sound, layer 5 the big one, and anything else the generic removal sound.
	/// </summary>
	public void RemoveUnitSoundSfx(bool myunit, int atcktype)
	{
		if(myunit == false && atcktype != FN.LAYER_UNIT_5 && atcktype != FN.LAYER_UNIT_4)
		{
			return;
		}

		if(m_lastRemoveUnitSoundSfxTime > Time.time)
		{
			return;
		}

		if (atcktype == FN.LAYER_UNIT_4)
		{
			GameObject pef = FN.CreateGameObject(null, m_EatSmallDragonSoundSfx, m_Trans.localPosition, Vector3.zero, false);
			pef.SetActive(true);
		}
		else if(atcktype == FN.LAYER_UNIT_5)
		{
			GameObject pef = FN.CreateGameObject(null, m_EatBigDragonSoundSfx, m_Trans.localPosition, Vector3.zero, false);
			pef.SetActive(true);
		}
		else
		{
			GameObject pef = FN.CreateGameObject(null, m_RemoveUnitSoundSfx, m_Trans.localPosition, Vector3.zero, false);
			pef.SetActive(true);
		}

		m_lastRemoveUnitSoundSfxTime = Time.time + 0.1f;
	}

	/// <summary>
	/// In modes 2 and 3 an eaten object scores by its layer: 20 for layer 3, 40 for layer 4, 50 for
	/// layer 5, otherwise the monster's m_EatPoint, doubled during boost. In mode 1 it scores the
	/// group size. A floating +N label then appears over the object.
	/// </summary>
	public void AddBoostPoint(GameObject UnitObj)
	{
		int inspoint = 1;
		m_AddUnit++;

		if(m_GameMode == 2 || m_GameMode == 3)
		{
			if (UnitObj.layer == FN.LAYER_UNIT_3)
			{
				inspoint = 20;
			}
			else if (UnitObj.layer == FN.LAYER_UNIT_4)
			{
				inspoint = 40;
			}
			else if (UnitObj.layer == FN.LAYER_UNIT_5)
			{
				inspoint = 50;
			}
			else if (m_MonsterCon.ContainsKey(UnitObj))
			{
				inspoint = m_MonsterCon[UnitObj].m_EatPoint;
			}

			if(m_Mode3_BoostStartTime != 0f)
			{
				inspoint *= 2;
			}
		}
		else
		{
			inspoint = m_MobCon.Count;
		}

		m_GamePoint += inspoint;

		m_GamePointLabel.text = string.Format("{0}", m_GamePoint);

		// This lookup throws when UnitObj is not in m_MonsterCon, so it must be called before the
		// object is removed.
		Player pthat = m_MonsterCon[UnitObj];

		// World position to viewport through Camera.main, then viewport to the UI camera's world
		// space, so the label sits over the object on screen.
		Vector3 tgpos = Camera.main.WorldToViewportPoint(pthat.GetPos());
		tgpos = m_uiCamera.ViewportToWorldPoint (tgpos);

		GameObject plItemobj = FN.CreateGameObject(m_TransPointRoot, m_TransPointItem, tgpos, Vector3.zero, false);
		plItemobj.SetActive(true);
		UILabel pPoint = plItemobj.GetComponent<UILabel>();
		pPoint.text = string.Format("+{0}", inspoint);
	}

	/// <summary>
	/// Handles a pickup. An item raises the item count and the same-type streak read by event
	/// condition type 3. A free unit scores, then is eaten (modes 2 and 3) or joins the group or
	/// starts a merge (mode 1). A type never owned before is added to the save data and listed for
	/// the new-unit scene.
	/// </summary>
	public void GetUnit(GameObject UnitObj)
	{
		if (UnitObj.layer == FN.LAYER_ITEM_0)
		{
			if(m_ItemCon.ContainsKey(UnitObj))
			{
				ItemData pItem = m_ItemCon[UnitObj];

				// Picking up items of type 2, 2 and then 3 leaves the streak at type 3 with count
				// 1.
				if(pItem.m_ItemData != m_Event2_GoldType)
				{
					m_Event2_GoldType = pItem.m_ItemData;
					m_Event2_GoldCount = 0;
				}

				m_Event2_GoldCount++;

				GameObject pef = FN.CreateGameObject(null, m_GetItemSoundSfx, transform.localPosition, Vector3.zero, false);
				pef.SetActive(true);

				GameObject pobj = ResourcesManager.Load(string.Format("GetItem{0}", pItem.m_ItemData));

				if(pobj != null)
				{
					FN.CreateGameObject(null, pobj, pItem.GetPos(), Vector3.zero, false);
				}

				m_GameItem += 1;
				m_GameItemLabel.text = string.Format("{0}", m_GameItem);

				m_ItemCon.Remove(UnitObj);
			}

			// The object is destroyed even when m_ItemCon did not track it.
			FN.DestroyObject(UnitObj);
		}
		else
		{
			if(m_MonsterCon.ContainsKey(UnitObj) == false)
			{
				return;
			}

			int inspoint = 0;
			m_AddUnit++;

			if(m_GameMode == 2 || m_GameMode == 3)
			{
				inspoint = m_MonsterCon[UnitObj].m_EatPoint;
			}
			else
			{
				// Mode 1 scores the sum of unit types in the group before this unit joins.
				inspoint = m_UnitAddPoint;
			}

			m_GamePoint += inspoint;

			m_GamePointLabel.text = string.Format("{0}", m_GamePoint);

			Player pthat = m_MonsterCon[UnitObj];

			GameObject plItemobj = FN.CreateGameObject(pthat.m_Trans, m_SfxUnitLink, Vector3.zero, Vector3.zero, false);
			SfxUnitLink[] sfx = plItemobj.GetComponentsInChildren<SfxUnitLink>();

			// All link-effect parts share one colour; with an empty colour list, the body colour
			// is used instead.
			int rand = UnityEngine.Random.RandomRange(0, pthat.m_ColorList.Length);

			for(int i=0;i<sfx.Length;i++)
			{
				if(pthat.m_ColorList.Length == 0)
				{
					sfx[i].SetColor(pthat.m_BodyColor);
				}
				else
				{
					sfx[i].SetColor(pthat.m_ColorList[rand]);
				}
			}

			if(m_GameMode == 3)
			{
				{	GameObject pef = FN.CreateGameObject(null, m_EatBigDragonSoundSfx, transform.localPosition, Vector3.zero, false);
					pef.SetActive(true);
				}

				pthat.RemoveUnit(true, FN.LAYER_UNIT_5);

				if(m_Event5_Unit.ContainsKey(pthat.m_UnitType) == false)
				{
					m_Event5_Unit.Add(pthat.m_UnitType, 1);
				}
				else
				{
					m_Event5_Unit[pthat.m_UnitType]++;
				}

				m_MonsterCon.Remove(UnitObj);
				FN.DestroyObject(UnitObj);

				// Eats count toward boost only while boost is off; the fifth such eat starts
				// boost.
				if(m_Mode3_BoostStartTime == 0f)
				{
					m_Mode3_EatCont++;
				}

				if(m_Mode3_EatCont >= 5)
				{
					SetBoostMode();
				}
				else
				{
					foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
					{
						item.Value.Eating();
					}
				}
			}
			else if(m_GameMode == 2)
			{
				{	GameObject pef = FN.CreateGameObject(null, m_EatSmallDragonSoundSfx, transform.localPosition, Vector3.zero, false);
					pef.SetActive(true);
				}

				pthat.RemoveUnit(true, FN.LAYER_UNIT_4);

				if(m_Event5_Unit.ContainsKey(pthat.m_UnitType) == false)
				{
					m_Event5_Unit.Add(pthat.m_UnitType, 1);
				}
				else
				{
					m_Event5_Unit[pthat.m_UnitType]++;
				}

				m_MonsterCon.Remove(UnitObj);
				FN.DestroyObject(UnitObj);

				foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
				{
					item.Value.Eating();
				}
			}
			else
			{
				{	GameObject pef = FN.CreateGameObject(null, m_UnitAddSoundSfx, transform.localPosition, Vector3.zero, false);
					pef.SetActive(true);
				}

				// The 1 passed counts the picked unit itself, so two own units of its type make
				// three and start a merge; the picked unit is then removed quietly and does not
				// join. Only one merge runs at a time, and units picked up meanwhile join
				// normally.
				if(m_UpgradeEvent == null && IsUpgradeUnit(pthat.m_UnitType, 1) == true)
				{
					m_UpgradeEvent = StartCoroutine(UpGradeUnit(pthat.m_UnitType));

					RemoveUnit(UnitObj, false, FN.LAYER_UNIT_1, false);
				}
				else
				{
					UnitObj.layer = FN.LAYER_UNIT_1;
					pthat.m_MyUnit = true;
					m_MobCon.Add(UnitObj, pthat);
					m_MonsterCon.Remove(UnitObj);

					if(m_Event4_Unit.ContainsKey(pthat.m_UnitType) == false)
					{
						m_Event4_Unit.Add(pthat.m_UnitType, 1);
					}
					else
					{
						m_Event4_Unit[pthat.m_UnitType]++;
					}
				}

				// Makes Update check for a screenshot on the next frame.
				m_ScreenCaptureTime = Time.time;
			}

			if(SaveDataManager.m_UnitData.IsMyUnit(pthat.m_UnitType) == false)
			{
				SaveDataManager.m_UnitData.AddUnit(pthat.m_UnitType);
				m_NewUnit.Add(pthat.m_UnitType);
			}

			UpdateUnitData();
		}
	}

	/// <summary>
	/// True when the own units of unittype plus morgecnt reach m_UpgradeUnitCnt (3). Type 16 never
	/// merges.
	/// </summary>
	bool IsUpgradeUnit(int unittype, int morgecnt = 0)
	{
		if(unittype == 16)
			return false;

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			Player pThit = item.Value;

			if(pThit.m_UnitType == unittype)
			{
				morgecnt++;

				if(morgecnt >= m_UpgradeUnitCnt)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Merge coroutine: gathers up to three own units of unittype and moves each toward their mean
	/// at 5 units per second until one is within 0.1 of it. It then creates one unit of the next
	/// type there and removes every own unit of the old type. After 0.2 s it chains to the new type
	/// if three exist, else to the lowest mergeable type from 1 to 15.
	/// </summary>
	IEnumerator UpGradeUnit(int unittype)
	{
		int morgecnt = 0;

		List<Transform> unitupgrade = new List<Transform>();
		Player pUpgradeUnit = null;

		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			Player pThit = item.Value;

			if(pThit.m_UnitType == unittype)
			{
				unitupgrade.Add(pThit.m_Trans);
				// The last unit gathered supplies the effect's colours.
				pUpgradeUnit = pThit;
				morgecnt++;

				if(morgecnt >= m_UpgradeUnitCnt)
				{
					break;
				}
			}
		}

		float movespeed = 5f;

		Vector3 centerpos = Vector3.zero;
		bool centermove = true;
		while(centermove)
		{
			centerpos = Vector3.zero;
			for(int i=0;i<unitupgrade.Count;i++)
			{
				centerpos += unitupgrade[i].localPosition;
			}

			centerpos /= unitupgrade.Count;

			for(int i=0;i<unitupgrade.Count;i++)
			{
				float _dist = Vector3.Distance(centerpos, unitupgrade[i].localPosition);

				// The gather stops at the first unit found within 0.1 of the mean; units after it
				// in the list are not moved that frame.
				if(_dist < 0.1f)
				{
					centermove = false;
					break;
				}

				Vector3 _diect = centerpos - unitupgrade[i].localPosition;
				_diect.Normalize();

				unitupgrade[i].localPosition += _diect * Time.deltaTime * movespeed;
			}

			yield return null;
		}

		{	GameObject pobj = ResourcesManager.Load("Sound/soundUnitupgrade");
			FN.CreateGameObject(null, pobj, centerpos, Vector3.zero, false);
		}

		int type = unittype + 1;

		GameObject obj = ResourcesManager.Load(string.Format("Unit{0}", type));
		GameObject UnitObj = FN.CreateGameObject(null, obj, centerpos, Vector3.zero, false);
		UnitObj.layer = FN.LAYER_UNIT_1;
		Player pUnit = UnitObj.GetComponent<Player>();
		pUnit.m_MyUnit = true;
		pUnit.InitUser(type);
		m_MobCon.Add(UnitObj, pUnit);

		// Highest type reached this round; a new best lets Update take a screenshot.
		if(type > m_ScreenBestUnit)
		{
			m_ScreenBestUnit = type;
		}

		if(SaveDataManager.m_UnitData.IsMyUnit(type) == false)
		{
			SaveDataManager.m_UnitData.AddUnit(type);
			m_NewUnit.Add(pUnit.m_UnitType);
		}

		{	GameObject pobj = ResourcesManager.Load("UnitUpgrade");
			GameObject plItemobj = FN.CreateGameObject(null, pobj, centerpos, Vector3.zero, false);
			SfxHitEvent effect = plItemobj.GetComponent<SfxHitEvent>();
			if(effect != null)
			{
				if(pUpgradeUnit == null)
				{
					if(pUnit.m_ColorList.Length == 0)
					{
						effect.SetColor(pUnit.m_BodyColor);
					}
					else
					{
						effect.SetColorList(pUnit.m_ColorList);
					}
				}
				else if(pUpgradeUnit.m_ColorList.Length == 0)
				{
					effect.SetColor(pUpgradeUnit.m_BodyColor);
				}
				else
				{
					effect.SetColorList(pUpgradeUnit.m_ColorList);
				}
			}
		}

		m_ScreenCaptureTime = Time.time + 0.5f;

		if(m_Event4_Unit.ContainsKey(pUnit.m_UnitType) == false)
		{
			m_Event4_Unit.Add(pUnit.m_UnitType, 1);
		}
		else
		{
			m_Event4_Unit[pUnit.m_UnitType]++;
		}

		// UpdateUnitData runs here with the old units still present, and RemoveUnit calls it again
		// as each one goes. The removal covers every own unit of the old type, including any that
		// joined while the gather ran.
		UpdateUnitData();

		List<GameObject> removedata = new List<GameObject>();
		foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
		{
			if(unittype == item.Value.m_UnitType)
			{
				removedata.Add(item.Key);
			}
		}

		for(int i=0;i<removedata.Count;i++)
		{
			RemoveUnit(removedata[i], true, FN.LAYER_UNIT_1, false);
		}

		yield return new WaitForSeconds(0.2f);

		if(IsUpgradeUnit(pUnit.m_UnitType, 0) == true)
		{
			if(m_UpgradeEvent != null)
			{
				StopCoroutine(m_UpgradeEvent);
				m_UpgradeEvent = null;
			}

			m_UpgradeEvent = StartCoroutine(UpGradeUnit(pUnit.m_UnitType));
		}
		else
		{
			for(int i=1;i<16;i++)
			{
				if(IsUpgradeUnit(i, 0) == true)
				{
					if(m_UpgradeEvent != null)
					{
						StopCoroutine(m_UpgradeEvent);
						m_UpgradeEvent = null;
					}

					m_UpgradeEvent = StartCoroutine(UpGradeUnit(i));
					yield break;
				}
			}

			// Clearing the handle lets GetUnit start the next merge.
			m_UpgradeEvent = null;
		}
	}

	public bool nowCapturing { get; private set; }

	/// <summary>
	/// nowCapturing blocks overlapping calls until ScreenToTexture finishes.
	/// </summary>
	public void CaptureScreen(float _time = 0f)
	{
		if (nowCapturing)	return;
		nowCapturing = true;
		StartCoroutine(ScreenToTexture(_time));
	}

	/// <summary>
	/// After _time seconds, the capture camera is on for two end-of-frame points, then off. Nothing
	/// is copied into the screenshot texture here.
	/// </summary>
	IEnumerator ScreenToTexture(float _time)
	{
		yield return new WaitForSeconds(_time);
		m_ObjCapturCamera.SetActive(true);

		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		m_ObjCapturCamera.SetActive(false);

		nowCapturing = false;
	}

	/// <summary>
	/// A first press only reveals the screenshot when it is hidden; a press while it shows shares
	/// m_ScreenShotTexture.
	/// </summary>
	public void CapturShare()
	{
		if(_uitextureScreenshot.gameObject.active == false)
		{
			_uitextureScreenshot.gameObject.SetActive(true);
			return;
		}

		UM_ShareUtility.ShareMedia(string.Empty, "-", m_ScreenShotTexture);
	}

	void CapturShareClose()
	{
		m_CapturUI.SetActive(false);
	}

	void OnEnable()
	{

	}

	/// <summary>
	/// On resume, a running round is paused unless returning from an ad, the pause-start flag is
	/// set, or pause mode is already on; the ad flag is always cleared. On suspend, a running round
	/// is saved with the true flag.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		Debug.Log("OnApplicationPause" + pause);
		if(pause == false)
		{
			if(AdMobManager.showAdmob == false && m_GameStart && SceneManager.Inst().m_isPauseGameStart == false && SceneManager.Inst().IsPauseMode() == false)
			{
				SceneManager.Inst().PauseGame();
			}
			AdMobManager.showAdmob = false;
		}
		else
		{
			if(m_GameStart)
			{
				SavePauseGame(true);
			}
		}
	}

	/// <summary>
	/// Quitting in the middle of a round saves it the same way.
	/// </summary>
	void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit");
		if(m_GameStart)
		{
			SavePauseGame(true);
		}
	}

	/// <summary>
	/// Placed under Application.dataPath in the Windows editor and under persistentDataPath
	/// elsewhere. SavePauseGame, LoadPauseGame and CheckSaveGame all build the same path.
	/// </summary>
	public static string m_PauseSaveDataFile = "/pausegamedata002.bin";
	/// <summary>
	/// Writes the layout that LoadPauseGame reads back field by field. It starts with a flag byte,
	/// seven counters and the camera position (41 bytes so far). Then come counted records for own
	/// units (x, y, z, type), for the monsters and free units (layer, x, y, z, type) and for items
	/// (x, y, z, item type). With savemode false, only the flag is written.
	/// </summary>
	public void SavePauseGame(bool savemode)
	{
		Debug.Log("SavePauseGame" + savemode);
		// Nothing is written while SceneManager's pause-start flag is set.
		if(SceneManager.Inst().m_isPauseGameStart)
		{
			return;
		}

		try
		{
			Debug.Log("Save start..");
			string path = string.Empty;

			if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				path = Application.dataPath + m_PauseSaveDataFile;
			}
			else
			{
				path = Application.persistentDataPath + m_PauseSaveDataFile;
			}

			DirectoryInfo _dir = new DirectoryInfo(Path.GetDirectoryName(path));
			if(_dir.Exists == false)
			{
				_dir.Create();
			}

			// FileMode.Create replaces any earlier file.
			FileStream fileStream  = new FileStream(path, FileMode.Create );

			BinaryWriter writer = new BinaryWriter(fileStream);

			writer.Write(savemode);

			if(savemode == false)
			{
				writer.Close();
				fileStream.Close();
				return;
			}

			Debug.Log("Save..");
			writer.Write(m_UnitLinkPoint);
			writer.Write(m_EventCheckPoint);
			writer.Write(m_GamePoint);
			writer.Write(m_GameItem);
			writer.Write(m_MoveSpeed);
			// Written as an int through the property.
			writer.Write(KillUnit);
			writer.Write(m_ScreenCaptureMaxPoint);

			writer.Write(m_TransCam.localPosition.x);
			writer.Write(m_TransCam.localPosition.y);
			writer.Write(m_TransCam.localPosition.z);

			writer.Write(m_MobCon.Count);
			foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
			{
				StReviveData rdata = new StReviveData();
				rdata.pos = item.Value.m_Trans.localPosition;
				rdata.type = item.Value.m_UnitType;

				writer.Write(rdata.pos.x);
				writer.Write(rdata.pos.y);
				writer.Write(rdata.pos.z);
				writer.Write(rdata.type);
			}

			writer.Write(m_MonsterCon.Count);
			foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
			{
				StReviveData rdata = new StReviveData();
				rdata.pos = item.Value.m_Trans.localPosition;

				writer.Write(item.Value.gameObject.layer);
				writer.Write(rdata.pos.x);
				writer.Write(rdata.pos.y);
				writer.Write(rdata.pos.z);
				writer.Write(item.Value.m_UnitType);
			}

			writer.Write(m_ItemCon.Count);
			foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
			{
				StReviveData rdata = new StReviveData();
				rdata.pos = item.Value.m_Trnas.localPosition;

				writer.Write(rdata.pos.x);
				writer.Write(rdata.pos.y);
				writer.Write(rdata.pos.z);
				writer.Write(item.Value.m_ItemData);
			}

			writer.Close();
			fileStream.Close();
		}
		catch(Exception e)
		{
			Debug.Log(e.ToString());
		}
	}

	/// <summary>
	/// A missing file or a false flag leaves the round untouched. Otherwise every tracked object is
	/// destroyed and rebuilt from the records, and UpdateUnitData recentres the group, running the
	/// end-of-round path if no own units were saved. Read errors are logged and the streams closed,
	/// keeping whatever was already rebuilt.
	/// </summary>
	public void LoadPauseGame()
	{
		FileStream fileStream = null;
		BinaryReader reader = null;

		try
		{
			string path = string.Empty;

			if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				path = Application.dataPath + m_PauseSaveDataFile;
			}
			else
			{
				path = Application.persistentDataPath + m_PauseSaveDataFile;
			}

			FileInfo _dir = new FileInfo(path);
			if(_dir.Exists == false)
			{
				return;
			}

			fileStream  = new FileStream(path, FileMode.Open );
			if(fileStream == null)
			{
				return;
			}

			reader = new BinaryReader(fileStream);

			bool bSave = reader.ReadBoolean();

			if(bSave == false)
			{
				reader.Close();
				fileStream.Close();
				return;
			}

			m_UnitLinkPoint = reader.ReadInt32();
			m_EventCheckPoint = reader.ReadInt32();
			m_GamePoint = reader.ReadInt32();
			m_GameItem = reader.ReadInt32();
			m_MoveSpeed = reader.ReadSingle();

			// Goes through the property, so MONSTER_SPEED follows the restored count.
			KillUnit = reader.ReadInt32();
			m_ScreenCaptureMaxPoint = reader.ReadInt32();

			Vector3 tempVec;
			tempVec.x = reader.ReadSingle();
			tempVec.y = reader.ReadSingle();
			tempVec.z = reader.ReadSingle();

			m_TransCam.localPosition = tempVec;

			foreach (KeyValuePair<GameObject, Player> item in m_MobCon)
			{
				FN.DestroyObject(item.Key);
			}

			foreach (KeyValuePair<GameObject, Player> item in m_MonsterCon)
			{
				FN.DestroyObject(item.Key);
			}

			foreach (KeyValuePair<GameObject, ItemData> item in m_ItemCon)
			{
				FN.DestroyObject(item.Key);
			}

			m_MobCon.Clear();
			m_MonsterCon.Clear();
			m_ItemCon.Clear();

			int _count = reader.ReadInt32();

			tempVec = Vector3.zero;
			int _maxunit = 0;
			GameObject pSrc = null;

			for(int i=0;i<_count;i++)
			{
				tempVec.x = reader.ReadSingle();
				tempVec.y = reader.ReadSingle();
				tempVec.z = reader.ReadSingle();
				int _unit = reader.ReadInt32();

				if(_unit > _maxunit)
				{
					_maxunit = _unit;
				}

				pSrc = ResourcesManager.Load(string.Format("Unit{0}", _unit));
				GameObject plobj = FN.CreateGameObject(null, pSrc, tempVec, Vector3.zero, false);
				plobj.layer = FN.LAYER_UNIT_1;
				Player data = plobj.GetComponent<Player>();
				data.InitMyUnit(_unit);
				data.m_MyUnit = true;

				m_MobCon.Add(plobj, data);
			}

			// The best unit becomes the highest saved own type, or 0 when the group record is
			// empty.
			m_ScreenCaptureBestUnit = m_ScreenBestUnit = _maxunit;

			_count = reader.ReadInt32();
			for(int i=0;i<_count;i++)
			{
				int _layer = reader.ReadInt32();
				tempVec.x = reader.ReadSingle();
				tempVec.y = reader.ReadSingle();
				tempVec.z = reader.ReadSingle();
				int _unit = reader.ReadInt32();

				// Layer 2 rebuilds as a free unit of the saved type, and layers 5, 3 and 4 as
				// Monster3, Monster1 and Monster2. z is reset to 0, and any other layer is read
				// and skipped; own units keep their saved z.
				if(_layer == FN.LAYER_UNIT_2)
				{
					pSrc = ResourcesManager.Load(string.Format("Unit{0}", _unit));
					GameObject plobj = FN.CreateGameObject(null, pSrc, new Vector3(tempVec.x, tempVec.y, 0f), Vector3.zero, false);
					plobj.layer = FN.LAYER_UNIT_2; 
					Player data = plobj.GetComponent<Player>();

					data.m_MyUnit = false;
					data.InitUser(_unit);

					m_MonsterCon.Add(plobj, data);
				}
				else if (_layer == FN.LAYER_UNIT_5)
				{
					pSrc = ResourcesManager.Load("Monster3");

					GameObject plobj = FN.CreateGameObject(null, pSrc, new Vector3(tempVec.x, tempVec.y, 0f), Vector3.zero, false);
					plobj.layer = FN.LAYER_UNIT_5; 
					Player data = plobj.GetComponent<Player>();

					data.InitMonster();

					m_MonsterCon.Add(plobj, data);
				}
				else if (_layer == FN.LAYER_UNIT_3)
				{
					pSrc = ResourcesManager.Load("Monster1");

					GameObject plobj = FN.CreateGameObject(null, pSrc, new Vector3(tempVec.x, tempVec.y, 0f), new Vector3(0f, 0f, UnityEngine.Random.RandomRange(0, 360)), false);
					plobj.layer = FN.LAYER_UNIT_3; 
					Player data = plobj.GetComponent<Player>();

					data.InitMonster();

					m_MonsterCon.Add(plobj, data);
				}
				else if (_layer == FN.LAYER_UNIT_4)
				{
					pSrc = ResourcesManager.Load("Monster2");

					GameObject plobj = FN.CreateGameObject(null, pSrc, new Vector3(tempVec.x, tempVec.y, 0f), Vector3.zero, false);
					plobj.layer = FN.LAYER_UNIT_4; 
					Player data = plobj.GetComponent<Player>();

					data.InitMonster();

					m_MonsterCon.Add(plobj, data);
				}
			}

			_count = reader.ReadInt32();
			for(int i=0;i<_count;i++)
			{
				tempVec.x = reader.ReadSingle();
				tempVec.y = reader.ReadSingle();
				tempVec.z = reader.ReadSingle();
				int _itemtype = reader.ReadInt32();

				string itemdata = string.Format("Item{0}", _itemtype);
				pSrc = ResourcesManager.Load(itemdata);

				GameObject pItemobj = FN.CreateGameObject(null, pSrc, new Vector3(tempVec.x, tempVec.y, 0f), Vector3.zero, false);
				if(pItemobj != null)
				{
					ItemData data = pItemobj.GetComponent<ItemData>();
					m_ItemCon.Add(pItemobj, data);
				}
			}


			UpdateUnitData();

			m_TransCam.localPosition = UnitCenter;

			m_Trans.localPosition = UnitCenter;

			m_GamePointLabel.text = string.Format("{0}", m_GamePoint);
			m_GameItemLabel.text = string.Format("{0}", m_GameItem);

			reader.Close();
			fileStream.Close();
		}
		catch(Exception e)
		{
			Debug.Log(e.ToString());
			if(reader != null) reader.Close();
			if(fileStream != null) fileStream.Close();
		}
	}

	/// <summary>
	/// Snapshot entry for rebuilding one own unit: its position and unit type.
	/// </summary>
	struct StReviveData
	{
		public Vector3 pos;
		public int type;
	}
	private List<StReviveData> m_ReviveData = new List<StReviveData>();

	/// <summary>
	/// Reads only the leading flag, where true means a round was saved mid-play. A missing file or
	/// any read error gives false.
	/// </summary>
	public bool CheckSaveGame()
	{
		FileStream fileStream = null;
		BinaryReader reader = null;

		try
		{
			string path = string.Empty;

			if(Application.platform == RuntimePlatform.WindowsEditor)
			{
				path = Application.dataPath + m_PauseSaveDataFile;
			}
			else
			{
				path = Application.persistentDataPath + m_PauseSaveDataFile;
			}

			FileInfo _dir = new FileInfo(path);
			if(_dir.Exists == false)
			{
				return false;
			}

			fileStream  = new FileStream(path, FileMode.Open );
			if(fileStream == null)
			{
				return false;
			}

			reader = new BinaryReader(fileStream);

			bool bSave = reader.ReadBoolean();

			reader.Close();
			fileStream.Close();

			return bSave;
		}
		catch (Exception)
		{
			if(reader != null) reader.Close();
			if(fileStream != null) fileStream.Close();

			return false;
		}
	}

	/// <summary>
	/// Score thresholds for the five difficulty tiers, which set wave sizes, spawn odds and item
	/// odds.
	/// </summary>
	private int m_EVENT_STEP_1 = 50;
	private int m_EVENT_STEP_2 = 500;
	private int m_EVENT_STEP_3 = 1000;
	private int m_EVENT_STEP_4 = 2000;

	/// <summary>
	/// Half the map window in x and y. The window is 24 by 36 units and scrolls by these amounts.
	/// </summary>
	private int SCENE_VIEW_X = 12;
	private int SCENE_VIEW_Y = 18;
	/// <summary>
	/// Grid cell size for CreateMonsterList; below it is the jitter CreateUnit adds to each free
	/// unit.
	/// </summary>
	private int STEP_X = 6;
	private int STEP_Y = 9;
	private float RANDOM_MIN_X = -3f;
	private float RANDOM_MAX_X = 3f;
	private float RANDOM_MIN_Y = -6f;
	private float RANDOM_MAX_Y = 6f;

	/// <summary>
	/// Floored sum of the own units' link points, saved with the round.
	/// </summary>
	int m_UnitLinkPoint = 1;
	/// <summary>
	/// Number of units of one type needed for a merge.
	/// </summary>
	int m_UpgradeUnitCnt = 3;

	/// <summary>
	/// Current map window in integer world units, set by GameStart and shifted by Update.
	/// </summary>
	int m_MapMinX;
	int m_MapMinY;
	int m_MapMaxX;
	int m_MapMaxY;

	public Transform m_Trans;
	public Transform m_TransCam;
	/// <summary>
	/// Mean position of the own group. UpdateUnitData writes it and Update moves it each frame; the
	/// camera and the spawn regions follow it.
	/// </summary>
	public static Vector3 UnitCenter;
	public static float UnitDistance;
	public bool m_MapMove = false;

	private float m_UnitRegenTime = 0f;
	private float m_MonsterRegenTime = 0f;
	int m_ScreenCaptureMaxPoint = 0;
	int m_ScreenCaptureBestUnit = 0;
	float m_ScreenCaptureTime = 0f;

	/// <summary>
	/// Own group, keyed by GameObject. m_MonsterCon holds free units (layer 2) and monsters (layers
	/// 3 to 5) alike, and m_ItemCon holds items.
	/// </summary>
	public Dictionary<GameObject, Player> m_MobCon;
	public Dictionary<GameObject, Player> m_MonsterCon;
	public Dictionary<GameObject, ItemData> m_ItemCon;

	float m_CheckSummonListTime = 0f;
	float m_ReviveTime = 0f;
	float m_EscapeEventTime = 0f;

	int m_EventCheckPoint = 0;
	float m_TouchUpTime = 0f;
	float m_SlowTime = 0f;
	float m_GamePlayTime = 0;

	/// <summary>
	/// Sum of own unit types from UpdateUnitData; mode 1 pickups score it and screenshot checks
	/// compare against it.
	/// </summary>
	int m_UnitAddPoint = 0;
	int m_ScreenBestUnit = 0;
	int m_AddUnit = 0;
	bool m_ScreenMode = false;

	/// <summary>
	/// Handle of the running merge; null means none, and only then does GetUnit start one.
	/// </summary>
	private Coroutine m_UpgradeEvent = null;
	bool m_UpgradeEventCheck = false;

	public UIRoot _uiroot;
	public UITexture _uitextureScreenshot;
	/// <summary>
	/// Created in Awake at screen size and filled by the two screenshot reads.
	/// </summary>
	Texture2D m_ScreenShotTexture = null;

	public TweenRotation m_uitextureScreenshotRotation;
	private AnimationCurve m_curve;
}
