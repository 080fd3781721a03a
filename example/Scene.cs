// The host's part, which Unity plays on the phone: the game's scene and prefabs built in code as the
// Unity project holds them (blank placeholders for art), frames at 30 a second, and commands turned
// into the finger, key and app events a phone would send.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;

/// <summary>A button of the scene: what its NGUI onClick binding calls.</summary>
public class SceneButton : MonoBehaviour
{
	/// <summary>
	/// The action the Button helper binds; when it is null a click does nothing.
	/// </summary>
	public Action m_Click;

	/// <summary>
	/// Found by name as a message when the object is clicked, in the way NGUI's UICamera sends
	/// OnClick, and forwards it to m_Click.
	/// </summary>
	void OnClick()
	{
		if (m_Click != null) m_Click();
	}
}

public class Scene
{
	/// <summary>
	/// The length of one frame, about 0.0333 s. Frames advances the host by exactly this much per
	/// step, so 30 steps make one second of game time.
	/// </summary>
	public const float FRAME = 1f / 30f;
	/// <summary>The UI lives far from the playfield, so rays for the one never meet the other.</summary>
	static readonly Vector3 UI_ORIGIN = new Vector3(100000f, 0f, 0f);
	/// <summary>Where the steering finger goes down: on the "Input" pad, clear of the buttons.</summary>
	public static readonly Vector2 DRAG_ORIGIN = new Vector2(360f, 300f);

	/// <summary>
	/// References saved by Create so that Tap, State and the commands can reach the scene without
	/// searching for it.
	/// </summary>
	public GameManager m_Game;
	public SceneManager m_Scene;
	public GameObject m_NewUnitPanel;
	public GameObject m_VideoBtn;
	public Camera m_UICamera;

	/// <summary>
	/// Frames hands the finger state to Input on every frame. A finger that is down stays down, at
	/// its last position, until Release clears this flag.
	/// </summary>
	bool m_FingerDown;
	Vector2 m_Finger;

	/// <summary>Loads the scene afresh, keeping files in dataPath (or the default persistentDataPath).</summary>
	public static Scene Build(string dataPath = null)
	{
		Host.Reset();
		FN.ObjectListClear();
		// The path is set before Create, because Create's activation wakes SaveDataManager, whose
		// Awake loads the saved data.
		if (dataPath != null) Application.persistentDataPath = dataPath;
		// Prefabs are registered before Create so that anything that loads them while the scene
		// wakes finds them already in Resources.
		RegisterPrefabs();
		var scene = new Scene();
		scene.Create();
		return scene;
	}

	static Material Blank() { return new Material(Shader.Find("Sprites/Default")); }

	/// <summary>
	/// The object is named after the last path segment, so "Sound/soundUnitupgrade" gives
	/// "soundUnitupgrade". A path without '/' gives LastIndexOf -1 and keeps the whole string. It
	/// is stored inactive under the full path, so it stays a dormant template for Resources.Load.
	/// </summary>
	static GameObject Prefab(string path)
	{
		var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		Resources.Register(path, go);
		return go;
	}

	/// <summary>
	/// SetParent with false keeps pos local to the parent. The layer is copied from the parent at
	/// creation, so a parent must have its layer before children are added.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 pos, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = pos;
		go.layer = parent.layer;
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// The collider is box by box while the logical m_Size is set on its own. The Spine child's
	/// transform serves as both m_SpineTrans and m_TransMesh.
	/// </summary>
	static Player MakePlayer(GameObject go, float size, float box, bool trigger)
	{
		BoxCollider2D col = Add<BoxCollider2D>(go);
		col.size = new Vector2(box, box);
		col.isTrigger = trigger;
		Add<MeshRenderer>(go).material = Blank();
		Player p = Add<Player>(go);
		p.m_Size = size;
		p.m_ColorList = new Color[0];
		GameObject spine = Child(go, "Spine", Vector3.zero);
		p.m_SpineAnimation = Add<SkeletonAnimation>(spine);
		p.m_SpineTrans = p.m_TransMesh = spine.transform;
		return p;
	}

	static GameObject Effect(string path, float time)
	{
		GameObject go = Prefab(path);
		Add<RemoveObjectTime>(go)._time = time;
		return go;
	}

	/// <summary>The prefabs ResourcesManager asks for.</summary>
	static void RegisterPrefabs()
	{
		// Each row of table/Unitdata gives one unit prefab at the path in its "obj" column. Rows
		// with idx 10 or more get two colours; all others keep the empty list.
		foreach (Dictionary<string, object> row in CSVReader.ReadAsset("table/Unitdata"))
		{
			GameObject go = Prefab(row["obj"].ToString());
			Player p = MakePlayer(go, 0.5f, 0.8f, true);
			p.m_Trail = Add<TrailRenderer>(go);
			if ((int)row["idx"] >= 10) p.m_ColorList = new Color[] { Color.red, Color.blue };
		}

		// Monster kinds 1 to 3 get sizes 1.0, 0.8 and 1.5 and collider boxes twice that (2, 1.6
		// and 3). Only kind 3's collider is a trigger.
		float[] size = { 1.0f, 0.8f, 1.5f };
		for (int kind = 1; kind <= 3; kind++)
		{
			GameObject go = Prefab("Monster" + kind);
			Player p = MakePlayer(go, size[kind - 1], size[kind - 1] * 2f, kind == 3);
			p.m_Monster = kind;
			p.m_MyUnit = false;
			// Only kind 1 gets the hidden Fire animation and FireSound children.
			if (kind == 1)
			{
				GameObject fire = Child(go, "Fire", Vector3.zero, false);
				p.m_SpineSfx = fire;
				p.m_SpineSfxAnimation = Add<SkeletonAnimation>(fire);
				p.m_FireSound = Child(go, "FireSound", Vector3.zero, false);
				Add<AudioSource>(p.m_FireSound);
			}
		}

		// Items 1 to 6 are triggers on LAYER_ITEM_0 and carry their own number in m_ItemData. Each
		// has a matching GetItem effect that removes itself after 0.5 s.
		for (int i = 1; i <= 6; i++)
		{
			GameObject item = Prefab("Item" + i);
			item.layer = FN.LAYER_ITEM_0;
			Add<ItemData>(item).m_ItemData = i;
			Add<BoxCollider2D>(item).isTrigger = true;
			Add<MeshRenderer>(item).material = Blank();

			Add<MeshRenderer>(Effect("GetItem" + i, 0.5f)).material = Blank();
		}

		foreach (string hit in new[] { "Hit", "UnitUpgrade" })
		{
			GameObject go = Effect(hit, 1f);
			Add<SfxHitEvent>(go);
			// The particle child carries two blank materials.
			Add<ParticleSystemRenderer>(Child(go, "Particle", Vector3.zero)).materials = new[] { Blank(), Blank() };
		}

		Add<AudioSource>(Effect("Sound/soundUnitupgrade", 1f));
	}

	/// <summary>
	/// Created inactive, so no component wakes until Create activates the roots in its chosen
	/// order.
	/// </summary>
	static GameObject Root(string name, Vector3 pos)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		return go;
	}

	/// <summary>
	/// Every button gets a 200 by 100 collider, in UI pixels. A button created inactive cannot be
	/// found by Tap until something shows it.
	/// </summary>
	GameObject Button(GameObject parent, string name, Vector3 pos, Action click, bool active = true)
	{
		GameObject go = Child(parent, name, pos, active);
		Add<BoxCollider2D>(go).size = new Vector2(200f, 100f);
		Add<SceneButton>(go).m_Click = click;
		return go;
	}

	/// <summary>
	/// When time is above 0 the sound object removes itself after that many seconds; with the
	/// default of 0 it stays.
	/// </summary>
	static GameObject Sound(GameObject parent, string name, bool active, float time = 0f)
	{
		GameObject go = Child(parent, name, Vector3.zero, active);
		Add<AudioSource>(go);
		if (time > 0f) Add<RemoveObjectTime>(go)._time = time;
		return go;
	}

	void Create()
	{
		int ui = LayerMask.NameToLayer("UI");

		GameObject data = Root("DataManager", Vector3.zero);
		Add<DataManager>(data);
		GameObject save = Root("SaveDataManager", Vector3.zero);
		Add<SaveDataManager>(save);
		GameObject sceneObj = Root("SceneManager", Vector3.zero);
		m_Scene = Add<SceneManager>(sceneObj);
		GameObject map = Root("Map", Vector3.zero);
		Add<MapManager>(map);

		// UI
		GameObject root = Root("UI Root", UI_ORIGIN);
		// The layer is set before any child is made, so that Child copies the UI layer to every UI
		// object.
		root.layer = ui;
		Add<UIRoot>(root);
		GameObject uicam = Child(root, "UICamera", new Vector3(0f, 0f, -100f));
		m_UICamera = Add<Camera>(uicam);
		// A half-height of Screen.height / 2 makes one world unit equal one screen pixel. That is
		// why button positions are given in pixels and why Tap's WorldToScreenPoint lands on them.
		m_UICamera.orthographicSize = Screen.height / 2f;
		// This camera sees only the UI layer. The main and capture cameras see every layer except
		// UI.
		m_UICamera.cullingMask = 1 << ui;
		Add<UICamera>(uicam);

		GameObject input = Child(root, "Input", new Vector3(0f, 0f, 10f));
		// The steering pad covers the whole screen at z 10, behind the buttons at z 0 or less.
		Add<BoxCollider2D>(input).size = new Vector2(Screen.width, Screen.height);
		Add<UIInputMove>(input);

		GameObject background = Child(root, "Background", new Vector3(0f, 0f, 20f));
		Add<UISprite>(background);
		Add<UISpriteFullScreen>(background);

		GameObject game = Root("GameManager", Vector3.zero);
		GameManager gm = m_Game = Add<GameManager>(game);

		gm.m_MainScreenTexture = Add<UITexture>(Child(root, "MainScreen", Vector3.zero));
		gm.m_ScreenTexture = Add<UITexture>(Child(root, "ScreenTexture", Vector3.zero));
		gm.m_HitSprite = Add<UISprite>(Child(root, "HitSprite", Vector3.zero));
		gm.m_GamePointLabel = Add<UILabel>(Child(root, "Point", new Vector3(0f, 600f, 0f)));
		gm.m_GameItemLabel = Add<UILabel>(Child(root, "Item", new Vector3(0f, 560f, 0f)));
		gm.m_TestLabel = Add<UILabel>(Child(root, "Test", new Vector3(0f, 520f, 0f)));
		// The boost bar starts hidden.
		gm.m_BostModeBar = Add<UIProgressBar>(Child(root, "BoostBar", new Vector3(0f, 480f, 0f), false));
		gm.m_UITopObject = root.transform;
		gm._uiroot = root.GetComponent<UIRoot>();
		gm.m_uiCamera = m_UICamera;

		GameObject pointRoot = Child(root, "PointRoot", Vector3.zero);
		gm.m_TransPointRoot = pointRoot.transform;
		GameObject pointItem = Child(pointRoot, "PointItem", Vector3.zero, false);
		Add<SfxPointLabel>(pointItem).m_label = Add<UILabel>(pointItem);
		gm.m_TransPointItem = pointItem;

		// Each click is a lambda, so it calls the GameManager captured here. ModeBtn and CloseBtn
		// instead reach their methods by name through SendMessage.
		gm.m_GameStartBtn = Button(root, "StartBtn", Vector3.zero, () => gm.GameStart());
		GameObject handRoot = Child(gm.m_GameStartBtn, "HandRoot", Vector3.zero);
		Add<SfxGameStartHand>(Child(handRoot, "Hand", Vector3.zero)).m_TransRoot = handRoot.transform;
		gm.m_GameReStartBtn = Button(root, "ReStartBtn", new Vector3(0f, -200f, -1f), () => gm.InitGame());
		gm.m_GamePauseBtn = Button(root, "PauseBtn", new Vector3(300f, 580f, -1f), () => SceneManager.Inst().PauseGame());
		Button(root, "RankBtn", new Vector3(120f, 580f, -1f), () => gm.ShowReerboard());
		Button(root, "LoginBtn", new Vector3(-60f, 580f, -1f), () => GPSManager.Instance().Login(false));
		Button(root, "ModeBtn1", new Vector3(-300f, 480f, -1f), () => gm.SendMessage("SetMode1"));
		Button(root, "ModeBtn2", new Vector3(-300f, 360f, -1f), () => gm.SendMessage("SetMode2"));

		// The pause panel starts hidden. SceneManager shows it in PauseGame and hides it again in
		// PlayGame.
		m_Scene.m_PauseGame = Child(root, "PausePanel", new Vector3(0f, 0f, -2f), false);
		Button(m_Scene.m_PauseGame, "PlayBtn", new Vector3(0f, 100f, 0f), () => SceneManager.Inst().PlayGame());

		// The end panel doubles as m_CapturUI. State reports "END SCREEN" while it is active.
		GameObject end = gm.m_CapturUI = Child(root, "EndPanel", new Vector3(0f, 0f, -2f), false);
		GameObject shot = Child(end, "Screenshot", new Vector3(0f, 200f, 0f));
		gm._uitextureScreenshot = Add<UITexture>(shot);
		gm.m_uitextureScreenshotRotation = Add<TweenRotation>(shot);
		// Disabled so the screenshot does not rotate until the game enables the tween.
		gm.m_uitextureScreenshotRotation.enabled = false;
		Button(end, "ShareBtn", new Vector3(-200f, -300f, 0f), () => gm.CapturShare());
		Button(end, "CloseBtn", new Vector3(200f, -300f, 0f), () => gm.SendMessage("CapturShareClose"));
		// ReviveBtn is an active container. VideoBtn inside it starts hidden, so "revive" fails
		// until AdMobManager, which gets it in VIDEO_BUTTON, shows it. State uses
		// activeInHierarchy, so the end panel and ReviveBtn must be active too.
		m_Scene.m_ReviveBtn = Child(end, "ReviveBtn", new Vector3(0f, -150f, 0f));
		m_VideoBtn = Button(m_Scene.m_ReviveBtn, "VideoBtn", Vector3.zero, () => AdMobManager.ShowRewardedVideoAd(), false);

		GameObject newUnit = Child(root, "NewUnit", new Vector3(0f, 0f, -3f));
		NewUnitScene newUnitScene = Add<NewUnitScene>(newUnit);
		// The same panel is held here for State and by SceneManager, which shows it in
		// GoNewUnitSCene.
		m_NewUnitPanel = m_Scene.m_NewUnitScene = Child(newUnit, "NewUnitPanel", Vector3.zero, false);
		newUnitScene.m_UnitLabel = Add<UILabel>(m_NewUnitPanel);
		// Closing only hides the panel, leaving the label's text in place.
		Button(m_NewUnitPanel, "NewUnitCloseBtn", new Vector3(0f, -500f, 0f), () => m_NewUnitPanel.SetActive(false));

		GameObject banner = Child(root, "CIBanner", new Vector3(0f, -600f, 0f));

		// playfield
		GameObject camFollow = Child(game, "CamFollow", Vector3.zero);
		gm.m_TransCam = camFollow.transform;
		GameObject camRoot = Child(camFollow, "CamRoot", Vector3.zero);
		gm.m_TransRootCam = camRoot.transform;
		// The camera sits three levels down, CamFollow to CamRoot to MainCamera, each reachable
		// from GameManager. The tag lets Camera.main find it.
		GameObject mainCam = Child(camRoot, "MainCamera", new Vector3(0f, 0f, -9f));
		mainCam.tag = "MainCamera";
		gm.m_MainCamera = Add<Camera>(mainCam);
		gm.m_MainCamera.orthographicSize = 10f;
		gm.m_MainCamera.cullingMask = ~(1 << ui);

		// The capture camera is a separate root outside the camera chain, with its own
		// CamerManager.
		gm.m_ObjCapturCamera = Root("CaptureCamera", new Vector3(0f, 0f, -10f));
		gm.m_ScreenCamera = Add<Camera>(gm.m_ObjCapturCamera);
		gm.m_ScreenCamera.orthographicSize = 10f;
		gm.m_ScreenCamera.cullingMask = ~(1 << ui);
		Add<CamerManager>(gm.m_ObjCapturCamera).m_UnitTrans = game.transform;

		// Only SurprisedSound and GameBGM start active. The effect sounds start hidden and remove
		// themselves after 1 s.
		gm.m_BeSurprisedSound = Sound(game, "SurprisedSound", true).GetComponent<AudioSource>();
		gm.m_GameBGM = Sound(game, "GameBGM", true);
		gm.m_BostBGM = Sound(game, "BoostBGM", false);
		gm.m_EatBigDragonSoundSfx = Sound(game, "EatBigDragonSound", false, 1f);
		gm.m_EatSmallDragonSoundSfx = Sound(game, "EatSmallDragonSound", false, 1f);
		gm.m_RemoveUnitSoundSfx = Sound(game, "RemoveUnitSound", false, 1f);
		gm.m_UnitAddSoundSfx = Sound(game, "UnitAddSound", false, 1f);
		gm.m_GetItemSoundSfx = Sound(game, "GetItemSound", false, 1f);
		// A hidden template that removes itself after 0.25 s.
		GameObject link = gm.m_SfxUnitLink = Child(game, "UnitLink", Vector3.zero, false);
		Add<MeshRenderer>(link).material = Blank();
		Add<SfxUnitLink>(link);
		Add<RemoveObjectTime>(link)._time = 0.25f;

		GameObject ads = Root("AdMobManager", Vector3.zero);
		AdMobManager admob = Add<AdMobManager>(ads);
		admob.m_CIBanner = banner;
		admob.VIDEO_BUTTON = new[] { m_VideoBtn };

		GameObject gps = Root("GPSManager", Vector3.zero);
		Add<GPSManager>(gps);

		// Unity loads the scene: the managers wake first, the game after the ones it calls.
		foreach (GameObject go in new[] { data, save, sceneObj, map, root, game, ads, gps })
			go.SetActive(true);
	}

	/// <summary>
	/// Each step sends the current finger first and then advances by FRAME. A count of 0 or less
	/// runs nothing.
	/// </summary>
	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Input.SetFinger(m_FingerDown, m_Finger);
			Host.Step(FRAME);
		}
	}

	/// <summary>
	/// The ceiling is taken of seconds / FRAME minus 0.001. For 1 s, 30 − 0.001 rounds up to 30
	/// frames, where float error alone could give 31. For 0 s, ceil(−0.001) is 0 frames.
	/// </summary>
	public void Wait(float seconds) { Frames(Mathf.CeilToInt(seconds / FRAME - 0.001f)); }

	/// <summary>A finger pressed on the pad (if not already) and moved by (dx, dy) pixels over 10 frames;
	/// it stays down.</summary>
	public void Drag(float dx, float dy)
	{
		// A fresh press gets a frame of its own at DRAG_ORIGIN, so the game sees the finger down
		// before it moves.
		if (!m_FingerDown)
		{
			m_FingerDown = true;
			m_Finger = DRAG_ORIGIN;
			Frames(1);
		}
		// The move is split into ten equal steps. For example, drag 100 0 moves 10 px per frame
		// and ends at (460, 300), after 11 frames in all for a fresh press.
		Vector2 step = new Vector2(dx, dy) * 0.1f;
		for (int i = 0; i < 10; i++)
		{
			m_Finger += step;
			Frames(1);
		}
	}

	public void Release()
	{
		// The finger-up needs a frame of its own to be seen.
		m_FingerDown = false;
		Frames(1);
	}

	/// <summary>A tap on the named object; false when it is not on screen.</summary>
	public bool Tap(string name)
	{
		// GameObject.Find returns only active objects, so a hidden button makes Tap return false
		// without stepping.
		GameObject go = GameObject.Find(name);
		if (go == null) return false;
		// A held steering finger is lifted first, so the tap arrives as a new press.
		if (m_FingerDown) Release();
		// The z of the screen point is dropped when it becomes a Vector2.
		m_Finger = m_UICamera.WorldToScreenPoint(go.transform.position);
		m_FingerDown = true;
		Frames(1);
		Release();
		return true;
	}

	public void Escape()
	{
		Input.SetKey(KeyCode.Escape, true);
		Frames(1);
		Input.SetKey(KeyCode.Escape, false);
		Frames(1);
	}

	/// <summary>Carries out one command line; false for quit.</summary>
	public bool Command(string line, TextWriter output)
	{
		// A null separator splits on whitespace, and empty entries are dropped. A blank line
		// returns at once and prints nothing.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		float a = 0f, b = 0f;
		bool ok = true;
		switch (w[0])
		{
			case "start": ok = Tap("StartBtn"); break;
			case "drag":
				// The invariant culture makes "0.5" parse the same whatever the machine's locale.
				ok = w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
				if (ok) Drag(a, b);
				break;
			case "release": Release(); break;
			case "wait":
				ok = w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a);
				if (ok) Wait(a);
				break;
			case "tap": ok = w.Length == 2 && Tap(w[1]); break;
			case "escape": Escape(); break;
			// Going to the background steps no frame. Coming back steps one, so the game can
			// react.
			case "background": Host.ApplicationPause(true); break;
			case "foreground": Host.ApplicationPause(false); Frames(1); break;
			// Quit returns before printing state, and Main stops reading on false.
			case "quit": Host.ApplicationQuit(); return false;
			// Extra frames let answers queued with Host.Post for later frames arrive before the
			// state is printed.
			case "revive": ok = Tap("VideoBtn"); Frames(2); break;
			case "share": ok = Tap("ShareBtn"); break;
			case "leaderboard": ok = Tap("RankBtn"); Frames(2); break;
			case "login": ok = Tap("LoginBtn"); Frames(3); break;
			// "mode 1" taps ModeBtn1. Any other text fails unless a matching active button exists.
			case "mode": ok = w.Length == 2 && Tap("ModeBtn" + w[1]); break;
			case "state": break;
			default: ok = false; break;
		}
		// A failed or unknown command is reported, but the state is still printed and reading goes
		// on.
		if (!ok) output.WriteLine("? " + line.Trim() + " (not possible now)");
		output.WriteLine(State());
		return true;
	}

	/// <summary>
	/// For example, the values 1, 3 and 3 give "[1 3 3]".
	/// </summary>
	static string List(IEnumerable<int> values) { return "[" + string.Join(" ", values) + "]"; }

	public string State()
	{
		GameManager gm = m_Game;
		var group = gm.m_MobCon.Values.Select(p => p.m_UnitType).OrderBy(t => t);
		// Free units are entries of m_MonsterCon on LAYER_UNIT_2. Monsters are grouped by kind,
		// giving text such as "1:2 3:1".
		int free = gm.m_MonsterCon.Count(kv => kv.Key.layer == FN.LAYER_UNIT_2);
		var mobs = gm.m_MonsterCon.Values.Where(p => p.m_Monster != 0).GroupBy(p => p.m_Monster).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Count());
		// A board name appears only while connected and after a board was shown. Its all-time
		// social scores are added once LoadLeaderBoards has loaded it.
		string board = GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ? GooglePlayManager.Instance.shownLeaderBoard : null;
		GPLeaderBoard loaded = board != null ? GooglePlayManager.Instance.GetLeaderBoard(board) : null;
		if (loaded != null) board += " " + List(loaded.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.SOCIAL).Select(r => (int)r.LongScore));
		string nearest = Nearest();
		// The doubled braces print literal { }. Pause takes precedence over the end screen, which
		// takes precedence over "playing".
		return string.Format(
			"mode {0} | {1} | score {2} | items {3} | group {4} | field: free {5}, monsters {{{6}}}, items {7} | time x{8} | {9}\n" +
			"  gold {10} | best {11} | owned {12} | account {13} | leaderboard shown {14} | shares {15}",
			GameManager.m_GameMode, GameManager.m_GameStart ? "running" : "stopped", gm.m_GamePoint, gm.m_GameItem, List(group),
			free, string.Join(" ", mobs), gm.m_ItemCon.Count, Time.timeScale,
			m_Scene.IsPauseMode() ? "PAUSED" : gm.m_CapturUI.activeSelf ? "END SCREEN" + (m_VideoBtn.activeInHierarchy ? " (revive offered)" : "") : "playing",
			SaveDataManager.m_UnitData.m_Gold, SaveDataManager.m_UnitData.m_BestScore, List(SaveDataManager.m_UnitData.m_Unit),
			GPSManager.m_Account == string.Empty ? "-" : GPSManager.m_Account, board ?? "-", AndroidSocialGate.shareCount)
			+ (nearest != string.Empty ? "\n  nearest: " + nearest : "")
			+ (m_NewUnitPanel.activeSelf ? "\n  new units: " + NewUnitText() : "");
	}

	/// <summary>What the screen would show closest to the group, as offsets from its centre.</summary>
	string Nearest()
	{
		// Offsets are taken from GameManager.UnitCenter to one decimal. Missing kinds are left
		// out, and when all three are missing the result is empty, so State drops the line.
		Vector3 c = GameManager.UnitCenter;
		Func<Vector3, string> at = p => string.Format("({0:F1}, {1:F1})", p.x - c.x, p.y - c.y);
		Player free = m_Game.m_MonsterCon.Where(kv => kv.Key.layer == FN.LAYER_UNIT_2).Select(kv => kv.Value).OrderBy(p => Vector3.Distance(p.GetPos(), c)).FirstOrDefault();
		Player mob = m_Game.m_MonsterCon.Values.Where(p => p.m_Monster != 0).OrderBy(p => Vector3.Distance(p.GetPos(), c)).FirstOrDefault();
		ItemData item = m_Game.m_ItemCon.Values.OrderBy(i => Vector3.Distance(i.GetPos(), c)).FirstOrDefault();
		return string.Join(" | ", new[] {
			free != null ? "free unit " + free.m_UnitType + " at " + at(free.GetPos()) : null,
			item != null ? "item " + item.m_ItemData + " at " + at(item.GetPos()) : null,
			mob != null ? "monster " + mob.m_Monster + " at " + at(mob.GetPos()) : null }.Where(t => t != null));
	}

	/// <summary>
	/// The label's lines are trimmed and joined with "; " to fit the one-line state.
	/// </summary>
	string NewUnitText() { return m_NewUnitPanel.GetComponent<UILabel>().text.Trim().Replace("\n", "; "); }
}
