// The scenes of the build settings. Unity scenes are not in the repository: each builder creates only the objects
// that scene holds (a UI root with its camera, the managers and the scene's own script) and sets the serialized
// fields the scene would set. Panels that a scene holds are their prefabs' placeholders. The tests use the same builders.
using UnityEngine;

public static class Scenes
{
	public const string First = "sc_logo";

	/// <summary>
	/// Each name must be the one the game loads the scene by. The prolog's name comes from
	/// LoginScene, so the loader and the registration share one constant.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene(First, BuildLogo);
		// Login, prolog, game, battle and monster test get an InputManager. Logo, epilogue,
		// change-language, skill test and the plain test scene do not.
		Engine.RegisterScene("sc_login", () => Build<LoginScene>(true));
		Engine.RegisterScene(LoginScene.PROLOG_SCENE_NAME, BuildProlog);
		Engine.RegisterScene("sc_game", BuildGame);
		Engine.RegisterScene("sc_battle", BuildBattle);
		Engine.RegisterScene("sc_epilogue", BuildEpilogue);
		Engine.RegisterScene("sc_changelanguage", () => Build<ChangeLanguageScene>(false));
		// the developers' test scenes, played by name
		Engine.RegisterScene("sc_test", () => Build<Test>(false));
		Engine.RegisterScene("sc_skilltest", BuildSkillTest);
		Engine.RegisterScene("sc_monstertest", BuildMonsterTest);
	}

	/// <summary>
	/// Order matters: a component added to an active object gets Awake at once, so the UI root and
	/// InputManager exist before the scene script's Awake runs.
	/// </summary>
	static void Build<T>(bool input) where T : MonoBehaviour
	{
		UIRoot();
		if (input)
			new GameObject("InputManager", typeof(InputManager));
		new GameObject(typeof(T).Name, typeof(T));
	}

	// the NGUI root: a camera with UICamera under it, and the UIManager that takes the camera's parent as the UI root
	static Transform UIRoot()
	{
		GameObject root = new GameObject("UI Root");
		Node("Camera", root.transform, typeof(Camera), typeof(UICamera));
		root.AddComponent<UIManager>();
		return root.transform;
	}

	static GameObject Node(string name, Transform parent, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go;
	}

	// a panel the scene holds: its prefab's placeholder under the UI root
	static T Panel<T>(Transform root) where T : Component
	{
		// Resources.Load gives null for a missing prefab, and Instantiate then throws. SetParent
		// with false keeps the prefab's local position, rotation and scale under the root.
		GameObject panel = Object.Instantiate(Resources.Load<GameObject>("prefabs/ui/" + typeof(T).Name));
		panel.transform.SetParent(root, false);
		return panel.GetComponent<T>();
	}

	static void BuildLogo()
	{
		// Built inactive so LogoScene's Awake and OnEnable wait for SetActive(true), by which time
		// every node and animation field below is set. The other builders that fill fields do the
		// same.
		GameObject go = new GameObject("LogoScene");
		go.SetActive(false);
		LogoScene logo = go.AddComponent<LogoScene>();
		logo._GoogleLogoNode = Node("GoogleLogo", go.transform);
		logo._ZaldenexLogoNode = Node("ZaldenexLogo", go.transform, typeof(Animation));
		logo._ZaldenexLogoAnimation = logo._ZaldenexLogoNode.GetComponent<Animation>();
		logo._BrivivoLogoNode = Node("BrivivoLogo", go.transform, typeof(Animator));
		logo._LogoAnimator = logo._BrivivoLogoNode.GetComponent<Animator>();
		logo._Root93LogoNode = Node("Root93Logo", go.transform, typeof(Animation));
		logo._Root93LogoAnimation = logo._Root93LogoNode.GetComponent<Animation>();
		go.SetActive(true);
	}

	static void BuildProlog()
	{
		Transform root = UIRoot();
		new GameObject("InputManager", typeof(InputManager));
		GameObject go = new GameObject("PrologScene");
		go.SetActive(false);
		PrologScene prolog = go.AddComponent<PrologScene>();
		prolog._UIIntroPanel = Panel<UIIntroPanel>(root);
		prolog._StoryStartID = 1;
		prolog._StoryEndID = 5;
		go.SetActive(true);
	}

	static void BuildGame()
	{
		// the world map prefab's sub-story, ruin and maze buttons carry their stage ids (IDBox); loaded as UIManager loads it
		UIMainWorldMapPanel map = (Resources.Load("prefabs/ui/UIMainWorldMapPanel") as GameObject).GetComponent<UIMainWorldMapPanel>();
		foreach (int id in new[] { 101, 102, 103, 104 })
			map._SubStageHolderNode.FindChild("SubStage" + id).GetComponent<IDBox>().ID = id;
		foreach (int id in new[] { 201, 202 })
			map._RuinStageHolderNode.FindChild("Ruin" + id).GetComponent<IDBox>().ID = id;
		map._MazeStageHolderNode.FindChild("Maze301").GetComponent<IDBox>().ID = 301;
		// the drop targets, each in its place with its collider: the card panel's equip slots in a row, the formation's
		// front and back rows, the explore panel's ruins in a column
		Transform slots = Resources.Load<GameObject>("prefabs/ui/UIMainCardPanel").GetComponent<UIMainCardPanel>()._EquipCardNode.transform;
		// x = -2.2 + 1.1·i puts Slot1 at -2.2, Slot2 at -1.1 and Slot3 at 0. At 1.1 apart, the
		// unit-wide boxes leave 0.1 between them.
		for (int i = 0; i < UIMainCardPanel.MAX_EQUIP_CARD_COUNT; ++i)
			DropTarget(slots.FindChild("Slot" + (i + 1)), -2.2f + 1.1f * i, -2f);
		UIFormationPanel formation = Resources.Load<GameObject>("prefabs/ui/UIFormationPanel").GetComponent<UIFormationPanel>();
		// Rows are 1.2 apart (y -2 and -3.2) and so are columns (x ±0.6), so the unit boxes never
		// touch.
		DropTarget(formation._FrontLeftFormationUnitNode.transform, -0.6f, -2f);
		DropTarget(formation._FrontRightFormationUnitNode.transform, 0.6f, -2f);
		DropTarget(formation._BackLeftFormationUnitNode.transform, -0.6f, -3.2f);
		DropTarget(formation._BackRightFormationUnitNode.transform, 0.6f, -3.2f);
		// y = 2.4 - 1.2·i puts Dungeon_1 at 2.4, Dungeon_2 at 1.2 and Dungeon_3 at 0.
		for (int i = 0; i < UIWorldMapExplorePanel.MAX_EXPLORE_RUIN_STAGE_COUNT; ++i)
			DropTarget(map._UIWorldMapExplorePanel._ExploreInfoListNode.transform.FindChild("Dungeon_" + (i + 1)), 1f, 2.4f - 1.2f * i);
		Build<GameSceneManager>(true);
	}

	// a flat unit box, as NGUI's widget colliders (128 pixels of the UI camera), at x, y under its parent
	static void DropTarget(Transform target, float x, float y)
	{
		target.localPosition = new Vector3(x, y, 0f);
		target.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0f);
	}

	static void BuildEpilogue()
	{
		Transform root = UIRoot();
		GameObject go = new GameObject("EpilogueScene");
		go.SetActive(false);
		go.AddComponent<EpilogueScene>()._UIEpiloguePanel = Panel<UIEpiloguePanel>(root);
		go.SetActive(true);
	}

	static void BuildBattle()
	{
		UIRoot();
		new GameObject("InputManager", typeof(InputManager));
		// The stage comes before BattleScene, so the battle script's Awake finds the StageManager
		// already active.
		Stage();
		new GameObject("BattleScene", typeof(BattleScene));
	}

	// the battle field: monster positions Pos1..Pos8 in two lines of four, four unit spawn nodes with their cameras
	static StageManager Stage()
	{
		GameObject go = new GameObject("StageManager");
		go.SetActive(false);
		StageManager stage = go.AddComponent<StageManager>();
		go.AddComponent<CameraShake>();
		stage._BattleRootNode = Node("BattleRoot", go.transform).transform;
		stage._BattleCamera = Node("BattleCamera", stage._BattleRootNode, typeof(Camera)).GetComponent<Camera>();
		stage._SkillAreaNode = Node("SkillArea", stage._BattleRootNode).transform;
		stage._MonsterTransNode = Node("MonsterTrans", stage._BattleRootNode).transform;
		for (int i = 0; i < StageManager.MAX_BATTLE_MONSTER_COUNT; ++i)
		{
			Transform pos = Node("Pos" + (i + 1), stage._MonsterTransNode).transform;
			// With four a line, Pos6 (i = 5) is column 1 of the second row: x = -1.5 + 1 = -0.5, y
			// = 2. Pos1..Pos4 have y = 1.
			int line = i % StageManager.MAX_BATTLE_MONSTER_LINE_COUNT;
			pos.localPosition = new Vector3(-1.5f + line, i < StageManager.MAX_BATTLE_MONSTER_LINE_COUNT ? 1f : 2f, 0f);
		}
		stage._ProjectileDefaultTran = Node("ProjectileDefault", stage._BattleRootNode).transform;
		stage._ProjectileDefaultTran.localPosition = new Vector3(0f, -1f, 0f);
		stage._TestUnitTran = Node("TestUnit", stage._BattleRootNode).transform;
		int count = StageManager.MAX_BATTLE_UNIT_COUNT;
		stage._UnitSpawnNodeList = new Transform[count];
		stage._UnitCameraList = new Camera[count];
		stage._UnitCameraAnimList = new Animation[count];
		for (int i = 0; i < count; ++i)
		{
			stage._UnitSpawnNodeList[i] = Node("UnitSpawn" + (i + 1), stage._BattleRootNode).transform;
			// UnitSpawn1..UnitSpawn4 sit at x -1.5, -0.5, 0.5 and 1.5, at y -2 below the monsters.
			stage._UnitSpawnNodeList[i].localPosition = new Vector3(-1.5f + i, -2f, 0f);
			GameObject cam = Node("UnitCamera" + (i + 1), stage._UnitSpawnNodeList[i], typeof(Camera), typeof(Animation));
			stage._UnitCameraList[i] = cam.GetComponent<Camera>();
			stage._UnitCameraAnimList[i] = cam.GetComponent<Animation>();
		}
		go.SetActive(true);
		return stage;
	}

	// the skill/event tester: one tester per prefab, ticked on by the developer once SkillTestScene has loaded
	// the data (each OnEnable plays it again). Inspector: the hero of unit 1, monster 1 at Pos1, and the prefab of the
	// data's skill (DTSkill.UnitSkillPrefab), of trap 1, of potion 11 and the gold treasure box. The developer's user holds unit 1
	static void BuildSkillTest()
	{
		UIRoot();
		World.Inst.GetUser().RequestAcquireUnit(1);
		StageManager stage = Stage();
		Transform scene = new GameObject("SkillTestScene", typeof(SkillTestScene)).transform;
		GameObject monster = Object.Instantiate(Resources.Load<GameObject>("character/monster/mon_001"));
		monster.transform.SetParent(stage._MonsterTransNode.FindChild("Pos1"), false);
		BattleMonster target = monster.transform.FindChild("root").GetComponent<BattleMonster>();
		foreach (string prefab in new[] { "skill/SkillTemplate", "event/trap/trap_fire", "event/potion/potion_spring", "event/treasure/treasure_box_gold_remodel" })
		{
			// Named after the last path segment: "event/trap/trap_fire" gives "trap_fire".
			GameObject go = Node(prefab.Substring(prefab.LastIndexOf('/') + 1), scene);
			go.SetActive(false);
			TesterSkillTarget tester = go.AddComponent<TesterSkillTarget>();
			tester._UnitPrefab = Resources.Load<GameObject>("character/unit_01_battle");
			tester._SkillPrefab = Resources.Load<GameObject>(prefab);
			tester._TargetMonster = target;
		}
	}

	// the monster tester: its Inspector names monster 3 (the data's first with a skill 1) and the stage's battle root and Pos1 as the spawn node
	static void BuildMonsterTest()
	{
		Transform root = UIRoot();
		new GameObject("InputManager", typeof(InputManager));
		StageManager stage = Stage();
		UIMonsterTestPanel panel = Panel<UIMonsterTestPanel>(root);
		panel._MonsterDataID = 3;
		panel._BattleRootNode = stage._BattleRootNode;
		panel._SpawnMonsterNode = stage._MonsterTransNode.FindChild("Pos1");
	}
}
