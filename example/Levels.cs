// The levels as the scenes would hold them: blank placeholders (named objects with the colliders, layers, tags,
// children, components and field values that the scripts read), and the assets that Resources.Load asks for.
using System;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// Registers the loadable assets, then builds one level: the name "editor" builds the player
	/// editor, and any other name, "badminton2" or not, builds the game level.
	/// </summary>
	public static void Build(string level)
	{
		Assets();
		if (level == "editor") Editor(); else Game();
	}

	// ---- small makers ----
	static GameObject Obj(string name, Transform parent, float x, float y, float z, int layer = 0, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		go.tag = tag;
		// The parent is set before the position, so x, y and z are local to the parent; with no
		// parent they are world coordinates.
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}
	static T Add<T>(GameObject go) where T : Component { return (T)go.AddComponent(typeof(T)); }
	static Material Mat(string name)
	{
		// Each call makes a new material with a new 1 by 1 texture of the same name, so two calls
		// with one name, such as the two Mat("skill") boards, give separate objects.
		Material m = new Material();
		m.name = name;
		m.mainTexture = Tex(name);
		return m;
	}
	static Texture2D Tex(string name) { Texture2D t = new Texture2D(1, 1); t.name = name; return t; }
	// A renderer with a material for each name.
	static Renderer Look(GameObject go, params string[] mats)
	{
		Renderer r = Add<MeshRenderer>(go);
		// With no names the object gets one material named after it: Look(board) on "skillBoard"
		// gives the single material "skillBoard", while Button passes two names, name and name +
		// "Label".
		r.materials = Array.ConvertAll(mats.Length == 0 ? new[] { go.name } : mats, Mat);
		return r;
	}
	static TextMesh Text(string name, Transform parent, float x, float y, float z, string text = "")
	{
		GameObject go = Obj(name, parent, x, y, z);
		Look(go);
		TextMesh tm = Add<TextMesh>(go);
		// The text defaults to empty, and Program.Show lists only texts that are not empty, so
		// these placeholders stay out of its output until a script fills them.
		tm.text = text;
		return tm;
	}
	static BoxCollider Box(GameObject go, float sx, float sy, float sz, float cx = 0, float cy = 0, float cz = 0, bool trigger = false)
	{
		BoxCollider b = Add<BoxCollider>(go);
		b.size = new Vector3(sx, sy, sz);
		b.center = new Vector3(cx, cy, cz);
		b.isTrigger = trigger;
		return b;
	}
	// A button: tappable on the given layer.
	static GameObject Button(string name, Transform parent, float x, float y, float z, int layer = 12, string tag = "Menu", float w = 0.5f, float h = 0.18f)
	{
		// The default layer 12 is the one menus.Update raycasts against, and the box gives that
		// ray something to hit; the editor's Key passes layer 13 instead.
		GameObject go = Obj(name, parent, x, y, z, layer, tag);
		Look(go, name, name + "Label");
		Box(go, w, h, 0.02f);
		return go;
	}
	static Animation Clips(GameObject go, params string[] clips)
	{
		Animation a = Add<Animation>(go);
		foreach (string c in clips) a.AddClip(c);
		return a;
	}
	// Takes an object out of the scene: a prefab or an asset, copied into the scene by Instantiate.
	static GameObject Prefab(GameObject go) { Engine.MakeAsset(go); return go; }

	// ---- assets that Resources.Load asks for ----
	static void Assets()
	{
		GameObject ball = Obj("Ball", null, 0, 0, 0);
		// The moving part is this child on layer 2, Unity's Ignore Raycast layer. shadow,
		// dropPoint and glow are its siblings under the root, so they do not follow its transform.
		GameObject b = Obj("ball", ball.transform, 0, 0, 0, 2);
		Look(b);
		SphereCollider sc = Add<SphereCollider>(b);
		sc.radius = 0.08f;
		Rigidbody rb = Add<Rigidbody>(b);
		// Kinematic, so physics does not move the ball; the drag of 1.5 only acts once a script
		// turns kinematic off.
		rb.isKinematic = true;
		rb.drag = 1.5f;
		balls bs = Add<balls>(b);
		bs.trail = Add<TrailRenderer>(b);
		bs.shadow = Obj("shadow", ball.transform, 0, 0, 0).transform;
		Look(bs.shadow.gameObject);
		bs.dropPoint = Obj("dropPoint", ball.transform, 0, 0, 0).transform;
		bs.glow = Obj("glow", ball.transform, 0, 0, 0);
		FX_ball fx = Add<FX_ball>(bs.glow);
		fx.ray = Look(bs.glow);
		fx.glow = bs.glow.transform;
		Engine.RegisterResource("Ball", Prefab(ball));

		GameObject racket = Obj("racket01", null, 0, 0, 0);
		Look(racket);
		Engine.RegisterResource("Racket/racket01", Prefab(racket));

		// Builds two sets of models, 01 and 02, and Model registers each one under
		// "Players/model/" plus its name, so face01 becomes "Players/model/face01". Each face has
		// a hand child, and each body has the named clips and a root with head and hand points.
		foreach (string n in new[] { "01", "02" })
		{
			GameObject face = Obj("face" + n, null, 0, 0, 0);
			Look(face);
			Look(Obj("hand", face.transform, 0, 0, 0));
			Model(face);
			Look(Model(Obj("hair" + n, null, 0, 0, 0)));
			GameObject hat = Model(Obj("hat" + n, null, 0, 0, 0));
			// Only hat01 gets a renderer; hat02 is registered with none.
			if (n == "01") Look(hat);
			GameObject body = Obj("body" + n, null, 0, 0, 0);
			Clips(body, "waiting", "walk", "happy", "sad", "idle");
			GameObject root = Obj("root", body.transform, 0, 0, 0);
			Look(root);
			Obj("head", root.transform, 0, 1.6f, 0);
			Obj("handR", root.transform, 0.3f, 1.1f, 0);
			Obj("handL", root.transform, -0.3f, 1.1f, 0);
			Model(body);
		}
		// Eleven materials are registered under "Players/material/": the 01 parts plus their M and
		// F variants, and no 02 material.
		foreach (string n in new[] { "face01", "hair01", "hat01", "body01", "faceM01", "faceF01", "hairM01", "hatM01", "hatF01", "bodyM01", "bodyF01" })
			Engine.RegisterResource("Players/material/" + n, Mat(n));
		GameObject shadow = Obj("shadowMenu", null, 0, 0, 0);
		Look(shadow);
		Engine.RegisterResource("Players/shadowMenu", Prefab(shadow));
		GameObject sweat = Obj("sweat", null, 0, 0, 0);
		Add<ParticleSystem>(sweat);
		Engine.RegisterResource("Players/sweat", Prefab(sweat));
	}
	static GameObject Model(GameObject go)
	{
		Engine.RegisterResource("Players/model/" + go.name, Prefab(go));
		return go;
	}

	// ---- the game level (badminton2) ----
	static void Game()
	{
		// Unlike the editor camera, this one stays unturned at z = -10 and looks along +z.
		GameObject camera = Obj("Main Camera", null, 0, 1, -10);
		Camera cam = Add<Camera>(camera);
		cam.nearClipPlane = 0.01f;
		Transform ct = camera.transform;

		GameObject sysGo = Obj("system", null, 0, 0, 0);
		system sys = Add<system>(sysGo);
		Add<AudioSource>(sysGo);
		sys.cam = cam;
		sys.camMask = Obj("camMask", ct, 0, 0, 0.3f);
		Look(sys.camMask);
		Add<FX_camMask>(sys.camMask);
		sys.manager = Manager(sysGo.transform);
		sys.server = Add<server>(Obj("server", sysGo.transform, 0, 0, 0));
		Add<NetworkView>(sys.server.gameObject);
		sys.getMails = Add<GetMails>(Obj("getMails", sysGo.transform, 0, 0, 0));

		// Built in this order because each maker takes the object made before it: Quit gets the
		// bracket's object, and Menus gets the quit dialog.
		Challenge challenge = Bracket(ct);
		quitGame quit = Quit(ct, challenge.gameObject);
		sys.menu = Menus(ct, quit);
		sys.menuG = MenuGame(ct);
		sys.messager = Message(ct);
	}

	static manager Manager(Transform parent)
	{
		manager m = Add<manager>(Obj("manager", parent, 0, 0, 0));
		// Thirty-two clips named sound0 to sound31, each 0.5 seconds long.
		m.AC = new AudioClip[32];
		for (int i = 0; i < m.AC.Length; i++)
		{
			m.AC[i] = new AudioClip();
			m.AC[i].name = "sound" + i;
			m.AC[i].length = 0.5f;
		}
		// menus passes makeStage 0 from Start, 1 on entering the room and 2 when a match starts,
		// in step with this order of main stage, room and court.
		m.scenes = new[] { Prefab(Beach("beachScene")) };
		m.stages = new[] { Prefab(MainStage()), Prefab(Room()), Prefab(Court()) };
		return m;
	}

	static GameObject Cam(Transform stage, float x, float y, float z, float pitch)
	{
		GameObject c = Obj("cam", stage, x, y, z);
		c.transform.localEulerAngles = new Vector3(pitch, 0, 0);
		return c;
	}

	static GameObject Beach(string name)
	{
		GameObject beach = Obj(name, null, 0, 0, 0);
		FX_beach fx = Add<FX_beach>(beach);
		Add<AudioSource>(beach);
		// The cast holds because Look adds a MeshRenderer.
		fx.sea = (MeshRenderer)Look(Obj("sea", beach.transform, 0, -0.5f, 30));
		fx.boat = Obj("boat", beach.transform, 10, 0, 40).transform;
		return beach;
	}

	static GameObject MainStage()
	{
		GameObject stage = Obj("mainStage", null, 0, 0, 0);
		Cam(stage.transform, 0, 1.6f, -6, 5);
		// Beach is called a second time, so the main stage gets its own sea and boat. Reparenting
		// keeps the world position, which is the origin, the same as the stage's.
		Beach("beach").transform.parent = stage.transform;
		GameObject logo = Obj("logo", stage.transform, 0, 3, 0);
		logoAnima la = Add<logoAnima>(logo);
		la.logoT = Obj("logoMesh", logo.transform, 0, 0, 0).transform;
		Look(la.logoT.gameObject);
		FX_logoFlash flash = Add<FX_logoFlash>(logo);
		flash.flash = (MeshRenderer)Look(Obj("flash", logo.transform, 0, 0, -0.18f));
		GameObject clouds = Obj("clouds", stage.transform, 0, 8, 30);
		Look(clouds);
		UV_anima uv = Add<UV_anima>(clouds);
		uv.UV = clouds;
		uv.move = new Vector2(0.02f, 0);
		return stage;
	}

	static GameObject Room()
	{
		GameObject room = Obj("room", null, 0, 0, 0);
		Transform rt = room.transform;
		Cam(rt, 0, 2.2f, -8, 5);
		selection s = Add<selection>(room);
		s.money = Text("money", rt, -3, 4, 0);
		s.score = Text("score", rt, 3, 4, 0);
		s.playerInfoT = Obj("playerInfo", rt, 0, 2.36f, 0).transform;
		Look(s.playerInfoT.gameObject, "playerInfo", "rank", "rate", "total");
		s.infoText = new[] { Text("myInfo", s.playerInfoT, -2.2f, 1, 0), Text("otherInfo", s.playerInfoT, 2.2f, 1, 0) };
		s.point = new[] { Obj("point1", rt, -2.2f, 0, 0).transform, Obj("point2", rt, 2.2f, 0, 0).transform };
		s.qj = Prefab(Turntable());
		GameObject board = Obj("skillBoard", rt, 0, 1.5f, 0);
		Look(board, "skillBoard", "speedLabel", "powerLabel", "staminaLabel");
		s.skillBoard = Add<skillBoard>(board);
		s.skillBoard.skillMat = Mat("skill");
		s.stageNameR = Look(Obj("stageName", rt, 0, 4.2f, 0), "stageName", "modeLabel");
		s.languageButtons = new Renderer[0];
		s.readyR = Look(Obj("ready", rt, 2.2f, 3.4f, 0));
		s.buttons = Obj("buttons", rt, 0, 0, 0);
		Transform bt = s.buttons.transform;
		s.action = Button("action", bt, -2.2f, -0.4f, -1.5f, w: 1.2f, h: 0.5f).transform;
		s.price = Text("price", bt, -2.2f, -0.9f, -1.5f);
		Button("play", bt, 0, -0.6f, -1.5f, w: 1.2f, h: 0.5f);
		Button("back", bt, 3.2f, -0.6f, -1.5f, w: 1.2f, h: 0.5f);
		GameObject up = Obj("upgrade", rt, -2.2f, 2.5f, -1.5f);
		s.upgradeS = Add<upgrade>(up);
		s.upgradeS.dot = Prefab(Obj("dot", null, 0, 0, 0));
		Look(s.upgradeS.dot);
		// Three upgrade buttons are stacked 0.6 apart: power at y 0, stamina at -0.6 and speed at
		// -1.2.
		s.upgradeS.skillT = new skillDot[3];
		string[] names = { "power", "stamina", "speed" };
		for (int i = 0; i < 3; i++)
		{
			s.upgradeS.skillT[i] = new skillDot();
			s.upgradeS.skillT[i].transform = Button(names[i], up.transform, 0, -0.6f * i, 0, w: 1.2f, h: 0.5f).transform;
		}
		s.finding = Prefab(Obj("finding", null, 0, 0, 0));
		Look(s.finding);
		GameObject port = Obj("localPort", null, 0, 0, 0);
		ChoosePort cp = Add<ChoosePort>(port);
		cp.textM = Text("id", port.transform, 0, 1.5f, -1.2f);
		// The id text is put on layer 12 with its own 2 by 0.8 box, so a layer-12 raycast can hit
		// it.
		cp.textM.gameObject.layer = 12;
		Box(cp.textM.gameObject, 2, 0.8f, 0.1f);
		s.localPort = Prefab(port);
		s.cup = Prefab(Obj("cup", null, 0, 0, 0));
		Text("count", s.cup.transform, 0, 2.5f, 0);
		return room;
	}

	// The turntable: a stage with two points that turns to the next player, and a dock with the name, lock and arrows.
	static GameObject Turntable()
	{
		GameObject qj = Obj("qj", null, 0, 0, 0, 12, "Player");
		// The box is centred 1.5 up with height 3, so it spans y 0 to 3 over the turntable; the
		// object sits on layer 12 with tag Player.
		Box(qj, 2.4f, 3, 2.4f, 0, 1.5f, 0);
		GameObject stage = Obj("stage", qj.transform, 0, 0, 0);
		Look(stage);
		// The front point is turned 180 degrees to face along -z, the opposite way to back.
		Obj("front", stage.transform, 0, 0, -0.5f).transform.localEulerAngles = new Vector3(0, 180, 0);
		Obj("back", stage.transform, 0, 0, 0.5f);
		GameObject dock = Obj("dock", qj.transform, 0, 0, 0);
		Look(Obj("locker", dock.transform, 0.9f, 0.3f, -1.3f));
		Look(Obj("arrow_left", dock.transform, -1.3f, 1.2f, -1.3f));
		Look(Obj("arrow_right", dock.transform, 1.3f, 1.2f, -1.3f));
		Text("name", dock.transform, 0, 3.3f, -1.3f);
		Look(Obj("point", dock.transform, 0, 3, -1.3f));
		return qj;
	}

	static GameObject Court()
	{
		GameObject court = Obj("court", null, 0, 0, 0);
		Transform ct = court.transform;
		Cam(ct, 0, 3.8f, -18, 8);
		gameLogic logic = Add<gameLogic>(court);
		logic.ribbonObj = Prefab(Obj("ribbon", null, 0, 0, 0));
		Look(logic.ribbonObj);
		// Each half: the front service area and the two back areas, 6.1 wide and 6.7 deep, their tops at y = 0. The
		// grounds are deep, so the ray from below a landing meets them before the trigger around the AI.
		foreach (int side in new[] { -1, 1 })
		{
			GameObject area = Obj(side < 0 ? "_Area1" : "_Area2", ct, 0, 0, 0);
			// Worked for side 1: Front is centred at z 0.99 and is 1.98 deep, so it covers 0 to
			// 1.98. Each back area is centred at 4.34 and is 4.72 deep, covering 1.98 to 6.7, and
			// at x ±1.525 with width 3.05 the two cover 0 to 3.05 on either side. Side -1 mirrors
			// both, which is why Back_R takes -side.
			Ground("Front", area.transform, 0, side * 0.99f, 6.1f, 1.98f, "Area");
			Ground("Back_R", area.transform, -side * 1.525f, side * 4.34f, 3.05f, 4.72f, "Area");
			Ground("Back_L", area.transform, side * 1.525f, side * 4.34f, 3.05f, 4.72f, "Area");
		}
		GameObject zone = Ground("OutZone", ct, 0, 0, 60, 60, "OutZone");
		((BoxCollider)zone.collider).center = new Vector3(0, -3.51f, 0);
		((BoxCollider)zone.collider).size = new Vector3(60, 7, 60);
		GameObject net = Obj("Net", ct, 0, 0, 0, 0, "Net");
		Look(net);
		// A trigger box 6.7 wide and 0.8 thick, centred 0.775 up with height 1.55, so it stands
		// from the ground up to 1.55.
		Box(net, 6.7f, 1.55f, 0.8f, 0, 0.775f, 0, true);
		Clips(net, "pass", "stop");
		return court;
	}
	static GameObject Ground(string name, Transform parent, float x, float z, float w, float d, string tag)
	{
		GameObject g = Obj(name, parent, x, 0, z, 11, tag);
		Look(g);
		// Height 8 centred 4 down, so the box runs from y -8 up to the object's own y, 0; grounds
		// sit on layer 11 with the given tag.
		Box(g, w, 8, d, 0, -4, 0);
		return g;
	}

	// The challenge bracket: player1 to player16 are the leaves of a tree of lines up to the final.
	static Challenge Bracket(Transform parent)
	{
		GameObject root = Obj("Challenge", parent, 0, 0, 3);
		Challenge c = Add<Challenge>(root);
		c.vsTM = Text("vs", root.transform, 0, 1.2f, 0);
		c.matPlayer = Mat("matPlayer");
		c.matNPC = Mat("matNPC");
		int leaf = 0;
		// Depth 4 gives 2^4 = 16 leaves; leaf counts up through the ref, so they are numbered
		// player1 to player16 from left to right.
		Node(root.transform, 4, 0, 0.9f, ref leaf);
		return c;
	}
	static void Node(Transform parent, int depth, float x, float y, ref int leaf)
	{
		// ++leaf runs before the name is made, so numbering starts at 1. Inner nodes are named by
		// depth, so the two depth-3 nodes are both called "line3".
		GameObject n = Obj(depth == 0 ? "player" + (++leaf) : "line" + depth, parent, x, y, 0);
		Look(n);
		if (depth > 0)
		{
			// The half spacing halves at each level: 1.6 at depth 4, then 0.8, 0.4 and 0.2. The
			// leaves therefore sit 0.4 apart from x -3.0 to 3.0, and, each 0.3 below its parent,
			// 1.2 under the top line at y 0.9.
			float step = 0.1f * (1 << depth);
			Node(n.transform, depth - 1, -step, -0.3f, ref leaf);
			Node(n.transform, depth - 1, step, -0.3f, ref leaf);
		}
	}

	static quitGame Quit(Transform parent, GameObject challenge)
	{
		GameObject go = Obj("quitGame", parent, 0, 0, 0.15f);
		quitGame q = Add<quitGame>(go);
		q.quitInfo = Look(Obj("quitInfo", go.transform, 0, 0.02f, 0), "quitFrame", "quitInfo");
		// Yes and no sit on layer 13 with small 0.05 by 0.025 boxes, each 0.04 to one side of the
		// centre.
		q.quitYes = Look(Obj("quitYes", go.transform, -0.04f, -0.03f, 0, 13), "yes");
		Box(q.quitYes.gameObject, 0.05f, 0.025f, 0.002f);
		q.quitNo = Look(Obj("quitNo", go.transform, 0.04f, -0.03f, 0, 13), "no");
		Box(q.quitNo.gameObject, 0.05f, 0.025f, 0.002f);
		q.mask = Obj("mask", go.transform, 0, 0, 0.01f);
		Look(q.mask);
		q.challenge = challenge;
		Text("question", go.transform, 0, 0.04f, 0, "Quit the game?");
		return q;
	}

	// The menu pages; page objects are made in front of the camera from the button template.
	static menus Menus(Transform parent, quitGame quit)
	{
		GameObject go = Obj("menus", parent, 0, 0, 0);
		menus m = Add<menus>(go);
		m.quit = quit;
		// The template leaves the scene as a prefab. menus.makeMenu instantiates it once per
		// button, and its second material is the one whose texture makeMenu replaces.
		m.button = Prefab(Obj("button", null, 0, 0, 0, 12, "Menu"));
		Look(m.button, "button", "label");
		Box(m.button, 0.5f, 0.18f, 0.02f);
		// The mask sits at local z 2.5, behind the page buttons at z 2, and starts hidden until
		// menus.maskShow turns it on.
		m.mask = Obj("mask", go.transform, 0, 0, 2.5f).transform;
		Look(m.mask.gameObject);
		m.mask.gameObject.active = false;
		m.help = new[] { Text("help", go.transform, 0, -0.8f, 2, "Tap to start, then swipe the ball to hit it.").gameObject };
		m.help[0].active = false;
		m.tips = Text("tips", go.transform, 0, 0.95f, 2, "Tip: better players are in the room.").gameObject;
		m.ping = Text("ping", go.transform, 0.9f, 0.95f, 2, "Waiting for the other side...").gameObject;
		m.ping.active = false;
		// menus.Start opens list[0], so main must stay first. room and match take a game state as
		// their process and have no buttons; every other page has -1.
		m.list = new[] {
			Page("main", 0, "play", "store", "setting", "share"),
			Page("play", -1, "single", "challenge", "network", "back"),
			Page("network", -1, "wifi", "local", "bluetooth", "back"),
			Page("setting", -1, "sound", "camera", "back"),
			Page("store", -1, "removeAds", "unlockAll", "money1000", "back"),
			Page("room", state.chooseRoom),
			Page("match", state.onPlaying),
			Page("pause", -1, "resume", "quit"),
		};
		return m;
	}
	static MenuList Page(string name, int process, params string[] buttons)
	{
		MenuList ml = new MenuList();
		ml.name = name;
		ml.process = process;
		ml.buttons = new Menus[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			Menus b = ml.buttons[i] = new Menus();
			b.name = buttons[i];
			b.mat = Mat(buttons[i]);
			b.matLock = Mat(buttons[i] + "Lock");
			b.text = Tex(buttons[i] + "Text");
			// Buttons stack down from y 0.45 in steps of 0.3, so four buttons sit at 0.45, 0.15,
			// -0.15 and -0.45, all at z 2.
			b.pos = new Vector3(0, 0.45f - 0.3f * i, 2);
		}
		return ml;
	}

	static menusGame MenuGame(Transform parent)
	{
		GameObject go = Obj("menuG", parent, 0, 0, 0.5f);
		menusGame g = Add<menusGame>(go);
		Transform t = go.transform;
		g.nameP = Text("nameP", t, -0.3f, 0.25f, 0);
		g.nameN = Text("nameN", t, 0.3f, 0.25f, 0);
		g.scoreP = Text("scoreP", t, -0.1f, 0.25f, 0);
		g.scoreN = Text("scoreN", t, 0.1f, 0.25f, 0);
		g.roundP = Text("roundP", t, -0.1f, 0.2f, 0);
		g.roundN = Text("roundN", t, 0.1f, 0.2f, 0);
		g.whoTurnT = Obj("whoTurn", t, 0, 0.25f, 0).transform;
		Look(g.whoTurnT.gameObject);
		GameObject transcript = Obj("transcript", t, 0, 0, 0);
		g.scoreH = new[] { Text("transcript1", transcript.transform, -0.1f, 0, 0), Text("transcript2", transcript.transform, 0.1f, 0, 0) };
		g.scoreRay = Obj("scoreRay", transcript.transform, 0, 0, 0.01f);
		Look(g.scoreRay);
		g.mainUI = Obj("mainUI", t, 0, -0.25f, 0).transform;
		g.racketT = Obj("racket", g.mainUI, 0, -0.28f, 0).transform;
		Look(g.racketT.gameObject);
		g.powerBar = new[] { Obj("power", g.mainUI, 0, 0, 0).transform, Obj("stamina", g.mainUI, 0, -0.02f, 0).transform };
		g.sweat = Add<ParticleSystem>(Obj("sweat", g.mainUI, 0, 0, 0));
		return g;
	}

	static message Message(Transform parent)
	{
		GameObject go = Obj("message", parent, 0, 0, 1);
		message m = Add<message>(go);
		m.messageRoot = Obj("messageRoot", go.transform, 0, 0.2f, 0);
		Look(m.messageRoot);
		m.pg = Text("round", m.messageRoot.transform, 0, 0, 0);
		// The message root and the info text both start inactive.
		m.messageRoot.active = false;
		m.infoTM = Text("info", go.transform, 0, -0.4f, 0);
		m.infoTM.gameObject.active = false;
		return m;
	}
}
