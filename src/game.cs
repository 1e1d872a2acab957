/*
 * Holds the run's configuration flags, file paths and references to the main game components. The
 * constructor stores the device name in SysName and picks the language folder from the system
 * language: Chinese gets the CN folder and every other language gets EN. Only when an /sdcard
 * folder exists does it create the document folder and build the save, setting and player-skill
 * paths inside it. Otherwise documentPath and savePath are null, and GameData.save writes nothing.
 */
using UnityEngine;

[System.Serializable]
public class game{
	
	public string assetsVersion;
	public string SysPath;
	public string SysName;
	public string AppPath;
	public string Emails;
	public bool Shared;
	public bool Posted;
	public string documentPath;
	public string savePath;
	public string settingPath;
	public string playerSkillPath;
	public bool breakPoint = false;
	public string breakPath;
	
	public int editorChooseID = -1;
	
	public int mode;
	public bool sound = true;
	public bool isPad;
	public bool active;
	public bool finish;
	public bool over = true;
	public bool pause = true;
	public float continueTime;
	public bool cameraMode;
	
	public system sys;
	public menus menu;
	public menusGame menuG;
	public manager manager;
	public selection selection;
	public gameLogic logic;
	public AI AI;
	public balls ball;
	public server server;
	public Challenge challenge;

	
	public game() {
		SysName = SystemInfo.deviceName;
		SystemLanguage language = Application.systemLanguage;
		switch (language) {
		case SystemLanguage.Chinese:
			IAP.languagePath = "Language/CN/";
			break;
		default:
			IAP.languagePath = "Language/EN/";
			break;
		}
		// AppPath and SysPath both start as the application's data path.
		AppPath = SysPath = Application.dataPath;
		if (FileUtilities.FolderExists ("/sdcard")) {
			documentPath = "/sdcard/www.NormeVan.com/Badminton2/";
			FileUtilities.makePath (documentPath);		
			savePath = documentPath + "GameData";
			settingPath = documentPath + "Setting";
			playerSkillPath = documentPath + "PlayerSkill";
		} else	documentPath = savePath = null;
	}
}
