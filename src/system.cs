/*
 * Starts the game. It puts scene references into shared data, loads and checks the save, then
 * brings up the ad banner and contacts the server. It also handles saving, music fades, on-screen
 * messages, localized textures, number formatting and the effects of purchases. saveTime and
 * fadeOutTime are timestamps that a newer call overwrites to end an older loop, and postOn stops a
 * second server login from starting while one is already in progress.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class system : MonoBehaviour
{
 public Camera cam;
 public GameObject camMask;
 public menus menu;
 public menusGame menuG;
 public manager manager;
 public server server;
 
 public GetMails getMails;
 private bool readOver = false;
 
 public IEnumerator Start()
 {
  data.playerAsset = new playerAsset("Players/PlayerSkill");
  Vector3 camMask_L = camMask.transform.localScale;
  // The mask's x scale becomes the screen's aspect ratio.
  camMask_L.x = 1f*Screen.width/Screen.height;
  camMask.transform.localScale = camMask_L;
  data.player.camera = cam;
  
  data.Game.sys = this;
  data.Game.menu = menu;
  data.Game.menuG = menuG;
  data.Game.manager = this.manager;
  data.Game.server = this.server;
  IAP.system = gameObject;
  
  yield return new WaitForEndOfFrame();
  
  /* 1st Setting */
  while(!readOver)
  {
   StartCoroutine(readSetting());
   yield return new WaitForSeconds(1);
  }
  AdMobINI();
  StartCoroutine(getSetting());
 }
 
 public IEnumerator readSetting()
 {
  readOver = false;
  
  if(FileUtilities.FileExists(data.Game.savePath))
  {
   string txt = ToolBox.read(data.Game.savePath,IAP.sysId);
   yield return new WaitForEndOfFrame();
   
   Do.echo("Load file > "+ txt.Length);
   
   // A save without this device's id (corrupt, or from another device) is not taken.
   if(txt.Replace(IAP.sysId,string.Empty).Length == txt.Length) GameData.wrongData();
   else GameData.readPlayerData(txt);
  }
  else GameData.wrongData();
  
  GameData.readSetting();
  readOver = true;
 }
 
 private float saveTime = 0;
 
 public IEnumerator save()
 {
  saveTime = Time.time;
  float keepTime = saveTime;
  
  // saveSetting is retried each frame until it reports success, which sets saveTime to -1, or
  // until a newer save call restamps saveTime.
  while(keepTime == saveTime)
  {
   saveSetting();
   yield return new WaitForEndOfFrame();
  }
 }
 
 public void saveSetting()
 {
  int state = System.Convert.ToInt32(GameData.save());
  Do.echo("Save Setting: "+state+" at "+saveTime.ToString("F2"));
  
  if(state==1) saveTime = -1;
 }
 
 void OnApplicationPause()
 {
  // Only single and challenge games are paused, and only when they are not paused already and a
  // logic object exists.
  if(!data.Game.pause && (data.Game.mode == state.single || data.Game.mode == state.challenge) && data.Game.logic)
  {
   data.Game.logic.StartCoroutine(data.Game.logic._game_Pause(true));
   data.Game.menu.makeMenu(data.Game.menu.list[7]);
  }
 }
 
 void OnApplicationQuit()
 {
  GameData.saveSetting();
 }

 public void report(string subject,string info)
 {
  WWWForm post = new WWWForm();
  post.AddField("gameName","3D Badminton II");
  post.AddField("subject",subject);
  post.AddField("content",info);
  
  // The request is sent but never awaited, and its reply is not read.
  WWW www = new WWW("http://reports.example/projects/report/index.php",post);
 }
 
 public void soundSwitch(bool state)
 {
  data.Game.sound = state;
     
    if(data.Game.sound)
    {
     // Audio that is already playing is not restarted.
     if(!audio.isPlaying)
     {
      audio.Play();
      if(data.Game.manager.newScene) data.Game.manager.newScene.audio.Play();
     }
    }
    else
    {
     audio.Stop();
     if(data.Game.manager.newScene) data.Game.manager.newScene.audio.Stop();
    }
 }

 public void musicFadeOut(bool state){ StartCoroutine(musicFadeOut(state,state)); }

 private float fadeOutTime = 0;

 public IEnumerator musicFadeOut(bool state,bool request)
 {
  // The in-game menu is shown while the music fades out and hidden while it fades in.
  data.Game.menuG.StartCoroutine(data.Game.menuG.gameMenuShow(!state));
  
  fadeOutTime = Time.time;
  AdMobShow(state,request);
  yield return new WaitForEndOfFrame();
  
  float time = 0;
  float keepTime = fadeOutTime;
  
  // Fades out from 1 to 0 by default. With sound on and state true, it fades in from 0 to 1
  // instead.
  int start = 1;//max
  int end = 0;//min
    
  if(data.Game.sound)
  {
   if(state)
   {
    start = 0;
    end = 1;
    audio.Play();
   }
  }
  
  while( keepTime == fadeOutTime && time < 1)
  {
   // Advances at 0.38 per second of frame time, so a full fade takes about 2.6 seconds unless a
   // newer call restamps fadeOutTime.
   time += Time.deltaTime * 0.38f;
   if(data.Game.sound) audio.volume = Mathf.Lerp(start,end,time);
   yield return new WaitForFixedUpdate();
  }
  
  if(data.Game.sound && !state) audio.Stop();
 }
 
 public message messager;
     public float roundMessage(string text,float time)
 {
  messager.StartCoroutine(messager.round(text,time));
  return time;
 }
 
 public int roundMessage(string text)
 {
  messager.StartCoroutine(messager.round(text,1.6f));
  // The message lasts 1.6 seconds, but the returned value is always 2.
  return 2;
 }
 
 public void display_Info(string text)
 {
  messager.StartCoroutine(messager.info(text));
 }
 
 private bool postOn = false;
 
 public IEnumerator getSetting()
 {
  // This runs only while no server is known and no login is in progress. Success leaves postOn
  // true, and failure clears it so a later call can retry.
  if(!postOn&&string.IsNullOrEmpty(IAP.urlServer))
  {
   postOn = true;
   
   /* Get Server */
   bool webIP = false;
   int i=0;
   string[] host = IAP.urlServerT;
   int hCount = host.Length;
   
   while(i<hCount)
   {
    WWW check = new WWW("http://"+host[i]+"/test.htm");
    yield return check;
    // The first host whose test page answers exactly "Done" becomes the server.
    if(string.IsNullOrEmpty(check.error) && check.text == "Done")
    {
     IAP.urlServer = host[i];
     webIP = true;
     
     Do.echo("< Server is Web >");
     break;
    }
    
    i++;
   }
   
   if(!webIP)
   {
    WWW IP = new WWW(IAP.urlIP);
    yield return IP;
    // Otherwise a reply is accepted as the server address if it splits into four dot-separated
    // parts.
    if(string.IsNullOrEmpty(IP.error) && IP.text.Split('.').Length == 4) IAP.urlServer = IP.text;
   }
   
   /* Check Version */
   WWWForm post = new WWWForm();
   
   post.AddField("SysID",IAP.sysId);
   post.AddField("Device",IAP.device);
   post.AddField("Platform",IAP.platform);
   post.AddField("Crack",IAP.cracked.ToString());
   post.AddField("Name",data.Game.SysName);
   post.AddField("PlayTime",(int)data.player.playTime);
   
   WWW www = new WWW("http://"+IAP.urlServer+"/badminton/index.php",post);
   yield return www;
   
   if(string.IsNullOrEmpty(www.error))
   {
    i=0;
    string[] infoEach = www.text.Split('\n');
    int infoCount = infoEach.Length;
    
    while(i < infoCount)
    {
     // Each reply line is type|value|...: "port" reads three fields and other types read one.
     // Unknown types are skipped, and a value that fails bool.Parse or int.Parse throws and ends
     // the coroutine.
     string[] get = infoEach[i].Split('|');
     string type = get[0];
     
     if(type == "android") IAP.urlAPK = get[1]; else
     if(type == "port")
     {
      IAP.useMyHost = bool.Parse(get[1]);
      IAP.masterPort = int.Parse(get[2]);
      IAP.serverPort = int.Parse(get[3]);
     } else
     if(type == "payment") IAP.payment = bool.Parse(get[1]);
     
     i++;
    }
    
    Do.echo("Login Done > "+IAP.urlServer);
   }
   else
   {
    Do.echo("Login Failed > "+IAP.urlServer);
    postOn = false;
   }
  }
 }
 
 public void messagePaidShow(string text)
 {
  // Unity cannot start a coroutine on an inactive object, so the messager is activated first.
  if(!messager.gameObject.active) messager.gameObject.active = true;
  messager.StartCoroutine(messager.info(text));
 }
 
 public void messagePaidShow(string text,float time)
 {
  if(!messager.gameObject.active) messager.gameObject.active = true;
  messager.StartCoroutine(messager.info(text));
 }
 
 public void SetTexture(Renderer R,int id,string name)
 {
  Texture2D T = (Texture2D)Resources.Load(IAP.languagePath+name);
  // Falls back to the English folder and leaves the material as it is if neither folder has the
  // texture.
  if(!T) T = (Texture2D)Resources.Load("Language/EN/"+name);
  if(T) R.materials[id].SetTexture("_MainTex",T);
 }
 
 public string changeNumber(int V){ return changeNumber(V.ToString("F0")); }
 
 public string changeNumber(string V)
 {
  // Adds a comma before each group of three digits from the right. For "1234567": loop=2, the
  // first pass gives "1234,567" and the second (k=7, n=1) gives "1,234,567".
  int loop = Mathf.CeilToInt(V.Length / 3f)-1;
   
  for(int i=0;i<loop;i++)
  {
   int k = 3 + i*4;
   int n = V.Length-k;
   V = V.Substring(0,n)+','+V.Substring(n,k);
  }
    
  return V;
 }
 
 public void AdMobINI()
 {
  if(!IAP.baseKit)
  {
   float conversion = AdMobAndroid.getScreenDensity();
   AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
  
   // Centres the 320-wide banner by moving left by half its width, scaled by screen density.
   float left = Screen.width*0.5f - 160 * conversion;
   AdMobAndroid.createBanner(AdMobAndroidAd.phone320x50,left,3);
  }
  else AdMobAndroid.destroyBanner();
 }
 
 public void AdMobShow(bool state){ AdMobShow(state,state); }
 
 public void AdMobShow(bool state,bool request)
 {
  if(!IAP.baseKit)
  {
   // A new ad is requested only when asked for. Nothing happens at all after ads have been
   // removed.
   if(request) AdMobAndroid.request();
   AdMobAndroid.showBanner(state);
  }
 }
 
 public void AdMobRemove()
 {
  AdMobAndroid.destroyBanner();
 }
 
 public void paid_removeAds()
 {
  if(!IAP.baseKit)
  {
   IAP.baseKit = true;
   AdMobRemove();
   
   data.Game.sys.StartCoroutine(data.Game.sys.save());
   data.Game.manager.sound(10);   
  }
 }
 
 public void paid_unlockAll()
 {
  if(!IAP.unlock)
  {
   IAP.unlock = true;
   if(data.playerAsset.list != null)
   {
    foreach(playerSetting set in data.playerAsset.list)
    {
     set.locked = false;
     // Every player is unlocked and all three levels are set to the cap of 10 that upgrade uses.
     set.level.speed = set.level.power = set.level.stamina = 10;
    }
   }
   
   data.Game.sys.StartCoroutine(data.Game.sys.save());
   data.Game.manager.sound(10);   
  }
 }
 
 public void paid_money(int add)
 {
  data.Game.manager.sound(16);
     int lastMoney = IAP.money;
     // The absolute value of add is added, so a negative amount still adds money.
     int nextMoney = IAP.moneyChange(Mathf.Abs(add));
     if(data.Game.selection) data.Game.selection.StartCoroutine(data.Game.selection.moneyChange(lastMoney,nextMoney));
 
  data.Game.sys.StartCoroutine(data.Game.sys.save());
 }
}
