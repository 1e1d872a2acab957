/*
 * Saves game progress and settings to two text files and reads them back into the shared static
 * state under data and IAP. save builds one "key|value" line per entry, puts a GameInfo line with
 * the device identifier in front of them, and passes the text to ToolBox.save. readPlayerData
 * splits that text into lines and fields and assigns each key it knows. saveSetting and
 * readSetting do the same for a smaller settings file whose keys and values are separated by a
 * space. timer holds Time.time from the last save, so each save adds only the time since then to
 * totalTime.
 */
using UnityEngine;

[System.Serializable]
 public class GameData : MonoBehaviour {
 	
	// public function 
	public static object save () {
		Do.echo ("Save Game Data");
		// Nothing is written when the document folder is missing, and save then returns null.
		if (FileUtilities.FolderExists(data.Game.documentPath)) {
			/**** Game top ****/
			data.player.totalTime += Time.time - timer;
			timer = Time.time;
			string fileInfo = null;
			fileInfo += "userName|" + data.Game.SysName + "\n";
			fileInfo += "money|" + IAP.money + "\n";
			fileInfo += "playTime|" + data.player.playTime.ToString("F2") + "\n";
			fileInfo += "totalTime|" + data.player.totalTime.ToString("F2") + "\n";
			fileInfo += "shareGame|" + data.Game.Shared + "\n";
			fileInfo += "posted|" + data.Game.Posted + "\n";
			// skill
			fileInfo += "userData|";
			// Every unlocked player goes on this one line as four comma-separated fields,
			// name,speed,power,stamina, each group followed by a comma. Locked players are left
			// out, so on load only the players named here are unlocked and updated.
			if (data.playerAsset.list != null) {
			foreach (playerSetting player in data.playerAsset.list)
				if (player.locked == false)	
				fileInfo += player.name + "," + player.level.speed + "," + 
					player.level.power + "," + player.level.stamina + ",";
			}
			fileInfo +="\n";
			/**** Badminton ****/
			fileInfo += "CST|" + data.badminton.CST + "\n";
			fileInfo += "score|" + IAP.score + "\n";
			fileInfo += "rank|" + IAP.rank + "\n";
			fileInfo += "win|" + IAP.win + "\n";
			fileInfo += "lose|" + IAP.lose + "\n";
			// Each purchase ID gets its own line with the same key, so readPlayerData adds them to
			// the list one at a time.
			foreach (string id in IAP.purchaseIDs)
				fileInfo += "purchaseIDs|" + id + "\n";
			/**** IAP ****/
			fileInfo = "GameInfo|" + SystemInfo.deviceUniqueIdentifier + "\n" + fileInfo;
			fileInfo += "baseKit|" + IAP.baseKit + "\n";
			fileInfo += "unlock|" + IAP.unlock + "\n";
			// This last line carries no key prefix.
			fileInfo += IAP.sysId + "\n";
			return ToolBox.save(data.Game.savePath, fileInfo);
		}
		return null;
	}
	
	public static void readPlayerData (string fileInfo) {
		string[] all = fileInfo.Split('\n');
		for (int i=0;i<all.Length;i++) {
		// Lines of zero or one character are skipped, such as the empty piece after the final
		// newline.
		if (all[i].Length >1) {
			string[] info = all[i].Split('|');
			// game top 
			switch (info[0]) {
			case "GameInfo":
				// A save from another device is deleted and wrongData is called. Returning here
				// leaves the remaining lines unread and skips the skill-level pass at the end.
				if (info[1] != SystemInfo.deviceUniqueIdentifier) {
					FileUtilities.DeleteFile(data.Game.savePath);
					wrongData();
					return;
				}
				break;
			case "money":
				IAP.money = int.Parse(info[1]);
				IAP.moneyChange(0);
				break;
			case "shareGame":
				data.Game.Shared = bool.Parse(info[1]);
				break;
			case "posted":
				data.Game.Posted = bool.Parse(info[1]);
				break;
			case "playTime":
				data.player.playTime = float.Parse(info[1]);
				break;
			case "totalTime":
				data.player.totalTime = float.Parse(info[1]);
				break;
			case "baseKit":
				IAP.baseKit = bool.Parse(info[1]);
				break;
			case "unlock":
				IAP.unlock = bool.Parse(info[1]);
				break;
			case "userData":
				string[] players = info[1].Split(',');
				// Fields are read in groups of four, and integer division drops the empty field
				// left by the trailing comma. For example, "A,1,2,3,B,4,5,6," splits into 9
				// fields, which gives 2 groups.
				for (int z=0; z<players.Length/4 ; z++)
					foreach (playerSetting player in data.playerAsset.list) {
					// Matching is by exact name and stops at the first match. A saved name with no
					// matching player in the list is ignored.
					if (player.name == players[z*4]) {
						player.locked = false;
						player.level.speed = float.Parse(players[z*4+1]);
						player.level.power = float.Parse(players[z*4+2]);
						player.level.stamina = float.Parse(players[z*4+3]);
						break;	
					}}
				break;
			// badminton
			case "CST":
				data.badminton.CST = int.Parse(info[1]);
				break;
			case "score":
				IAP.score = int.Parse(info[1]);
				break;
			case "rank":
				IAP.rank = int.Parse(info[1]);
				break;
			case "win":
				IAP.win = int.Parse(info[1]);
				break;
			case "lose":
				IAP.lose = int.Parse(info[1]);
				break;
			case "purchaseIDs":
				IAP.purchaseIDs.Add (info[1]);
				break;
			}
		}}
		// Runs after every line is read, so each of the sum players reaches _exchange_SkillLevel
		// with the levels loaded above.
		for (int i=0; i<data.playerAsset.sum; i++)
			data.player._exchange_SkillLevel(data.playerAsset.list[i]);
	}
		
	public static void saveSetting () {
		Do.echo("Save Setting");
		if (FileUtilities.FolderExists(data.Game.documentPath)) {
			// Key and value are separated by a space, which matches Split(' ') in readSetting.
			// id[0] and id[1] go back into _agent as slots 0 and 1.
			string fileInfo = "playerA " + data.player.id[0] + "\n" +"playerB " + data.player.id[1] + "\n";
			fileInfo += "sound " + data.Game.sound.ToString() + "\n";
			fileInfo += "cameraMode " + data.Game.cameraMode.ToString() + "\n";		
			FileUtilities.WriteFile(data.Game.settingPath, fileInfo, false);
		}
	}
	
	public static void readSetting () {
		// When there is no settings file, the current values in data.Game stay as they are.
		if (FileUtilities.FileExists(data.Game.settingPath)) {
			string[] fileInfo = FileUtilities.ReadString(data.Game.settingPath).Split('\n');
			for (int i=0;i<fileInfo.Length ;i++) {
			if (fileInfo[i].Length >1) {
				string[] info = fileInfo[i].Split(' ');
				switch (info[0]) {
				// user file
				case "playerA":
					data.player._agent(0, int.Parse(info[1]));
					break;
				case "playerB":
					data.player._agent(1, int.Parse(info[1]));
					break;
				case "sound":
					data.Game.sound = bool.Parse(info[1]);
					// The loaded flag is also passed to soundSwitch, so it takes effect as well as
					// being stored.
					data.Game.sys.soundSwitch(data.Game.sound);
					break;
				case "cameraMode":
					data.Game.cameraMode = bool.Parse(info[1]);
					break;
				}
			}}
		}
	}
	
 	// dynamic public variable
 	[System.NonSerialized]
 	public static float timer;
 	
 	
 	// private function
	public static void wrongData () {
		IAP.reset();
		data.Game.sys.soundSwitch(true);
	}
}		
