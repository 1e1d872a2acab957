// The player editor level (the level named "editor") as its scene would hold it: blank placeholders.
using UnityEngine;

public static partial class Levels
{
	// The camera looks back along z, so world x runs right to left on screen: the skill points, children of the
	// camera, sit under the finger at local x = -world x, as PlayerEditor.touchSkillBar sets them.
	static void Editor()
	{
		// The game level's system.Start loads the roster; this level has no system object.
		if (data.playerAsset == null) data.playerAsset = new playerAsset("Players/PlayerSkill");
		GameObject camera = Obj("Main Camera", null, 0, 1, 10);
		camera.transform.localEulerAngles = new Vector3(0, 180, 0);
		Camera cam = Add<Camera>(camera);
		cam.nearClipPlane = 0.01f;
		Transform ct = camera.transform;

		PlayerEditor pe = Add<PlayerEditor>(Obj("PlayerEditor", null, 0, 0, 0));
		pe.cam = cam;
		pe.nameTM = Label("name", ct, -1.2f, 1.45f, 1.6f);
		pe.priceTM = Label("price", ct, 0.4f, 1.45f, 0.8f);
		pe.maleT = Key("male", ct, 1.3f, 1.45f);
		pe.lockerT = Key("locker", ct, 1.9f, 1.45f);
		Key("left", ct, -1.4f, 0.4f);
		Key("right", ct, 1.4f, 0.4f);
		string[] skills = { "speed", "power", "stamina", "shootOption", "resize", "stand", "dropArea" };
		for (int i = 0; i < skills.Length; i++) Key(skills[i], ct, -2.2f, 0.9f - 0.3f * i);
		Key("addPlayer", ct, 2.2f, -0.8f);
		pe.saveG = Key("save", ct, 2.2f, -1.1f).gameObject;
		pe.startG = Key("start", ct, 2.2f, -1.4f).gameObject;

		GameObject board = Obj("skillBoard", ct, 2, 0.6f, 3);
		Look(board);
		pe.skillBoard = Add<skillBoard>(board);
		pe.skillBoard.skillMat = Mat("skill");

		// Models or materials: the switch and a left and right arrow for each part; hidden while the skill bar shows.
		pe.buttonsG = Obj("buttons", ct, 0, 0, 0);
		pe.buttonsG.transform.localEulerAngles = Vector3.zero;
		pe.modOrMatT = Key("mod_mat", pe.buttonsG.transform, 0, -0.5f);
		string[] parts = { "face", "hair", "hat", "body" };
		for (int i = 0; i < parts.Length; i++)
		{
			Key(parts[i] + "L", pe.buttonsG.transform, -0.9f, -0.7f - 0.22f * i);
			Key(parts[i] + "R", pe.buttonsG.transform, 0.9f, -0.7f - 0.22f * i);
		}

		// The skill bar: a touch above its middle moves the first point, below it the second.
		pe.skillBarG = Obj("skillBarG", ct, 0, -0.9f, 3);
		Transform bt = pe.skillBarG.transform;
		bt.localEulerAngles = Vector3.zero;
		GameObject bar = Obj("skillBar", bt, 0, 0, 0, 13);
		Look(bar);
		Box(bar, 3, 0.6f, 0.02f);
		pe.skillPointT = new[] { Obj("skillPoint1", bt, 0, 0.15f, -0.01f).transform, Obj("skillPoint2", bt, 0, -0.15f, -0.01f).transform };
		foreach (Transform p in pe.skillPointT) Look(p.gameObject);
		pe.skillNameTM = new[] { Text("skillName1", bt, 0, 0.45f, 0), Text("skillName2", bt, 0, -0.45f, 0) };
	}

	// A button on layer 13, 3 in front of the camera.
	static Transform Key(string name, Transform parent, float x, float y)
	{
		return Button(name, parent, x, y, 3, 13, "Menu", 0.4f, 0.2f).transform;
	}
	static TextMesh Label(string name, Transform parent, float x, float y, float w)
	{
		TextMesh tm = Text(name, parent, x, y, 3);
		tm.gameObject.layer = 13;
		Box(tm.gameObject, w, 0.2f, 0.02f);
		return tm;
	}
}
