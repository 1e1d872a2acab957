/*
 * Turns a player's record into one '|'-separated line and back. Fields go in a fixed order (name,
 * locked, id, score, rank, win, lose, speed, power, stamina), and Deserialize reads them back by
 * position. Floats use the invariant culture, so a decimal comma never appears. A '|' in the name
 * becomes '/', and a null name comes back as "".
 */
using UnityEngine;
using System.Globalization;

[System.Serializable]
public class playerInfo {
	public string name;
	public bool locked;
	public int id;
	public int score;
	public int rank;
	public int win;
	public int lose;
	public playerSkill skill = new playerSkill();

	public virtual string Serialize () {
		CultureInfo c = CultureInfo.InvariantCulture;
		return string.Join("|", new string[]{(name ?? string.Empty).Replace("|", "/"), locked.ToString(), id.ToString(),
			score.ToString(), rank.ToString(), win.ToString(), lose.ToString(),
			skill.speed.ToString(c), skill.power.ToString(c), skill.stamina.ToString(c)});
	}
	public static playerInfo Deserialize (string text) {
		CultureInfo c = CultureInfo.InvariantCulture;
		string[] f = text.Split('|');
		playerInfo p = new playerInfo();
		p.name = f[0];
		p.locked = bool.Parse(f[1]);
		p.id = int.Parse(f[2]);
		p.score = int.Parse(f[3]);
		p.rank = int.Parse(f[4]);
		p.win = int.Parse(f[5]);
		p.lose = int.Parse(f[6]);
		p.skill.speed = float.Parse(f[7], c);
		p.skill.power = float.Parse(f[8], c);
		p.skill.stamina = float.Parse(f[9], c);
		return p;
	}
}
