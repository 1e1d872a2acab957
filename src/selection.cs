/*
 * Runs a two-sided character-selection screen where each of two turntable stages holds a row of
 * icons and two models, one on a front point and one on a back point, and each 180 degrees of turn
 * is one character. Update passes mouse or first-touch input to _key_Down, _key_Move and _key_Up,
 * which drag, snap or step a stage and handle menu taps for buying, upgrading, playing and
 * leaving. Stage 1 mirrors stage 0 in single mode and holds a cup in challenge mode. In network
 * modes it shows a search placeholder until serialized opponent info arrives. Coroutines share
 * timestamp fields, and a newer stamp stops the older run.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class selection : MonoBehaviour
{

    public TextMesh money;
    public TextMesh score;
    /// <summary>
    /// Index 0 holds the local player's rank, win rate and game count, and index 1 holds the
    /// opponent's, as filled by _check_Player_Information.
    /// </summary>
    public TextMesh[] infoText;
    /// <summary>
    /// Prefab instantiated per stage in _iniStage. It must contain children named stage,
    /// stage/front, stage/back, dock, dock/locker, dock/arrow_left, dock/arrow_right, dock/name and
    /// dock/point, which are looked up by path.
    /// </summary>
    public GameObject qj;
    public skillBoard skillBoard;
    public Transform[] point;
    Camera cam;
    /// <summary>
    /// Kept from _key_Down, so _key_Move and _key_Up act on what the press landed on, not on what
    /// lies under the release point.
    /// </summary>
    RaycastHit hit;
    /// <summary>
    /// Index 0 is the local player's stage and index 1 the opponent or NPC stage. Start replaces
    /// any inspector value with two new stages.
    /// </summary>
    public stage[] PG;
    public Transform action;
    public TextMesh price;
    public Renderer stageNameR;
    /// <summary>
    /// The stage the current press targets. _iniStage also sets it, and _player_change updates the
    /// action button and price only while it is 0.
    /// </summary>
    int touchId;
    Vector2 firstTouch;
    Vector2 lastTouch;
    public Renderer[] languageButtons;
    /// <summary>
    /// touchFix turns pixels into fractions of screen height. moveFix turns pixels into degrees as
    /// if the screen were 1080 px tall.
    /// </summary>
    float touchFix;
    float moveFix;
    /// <summary>
    /// Drag threshold as a fraction of screen height. On a 1080 px screen, a move of 108 px or more
    /// counts as a drag and anything less counts as a tap.
    /// </summary>
    float moveMax= 0.1f;
    /// <summary>
    /// Stamp shared by _button_jump and _button_shake, so that only the newest button animation
    /// keeps running.
    /// </summary>
    float buttonTime;
    float moneyChangeTime;
    public upgrade upgradeS;
    /// <summary>
    /// True while the upgrade panel replaces the selection buttons.
    /// </summary>
    bool upgradeShow;
    float upgradeTime;
    public GameObject buttons;
    float lerpTime;
    public Renderer readyR;
    float readyTime;
    /// <summary>
    /// Remembers whether the ready indicator should be visible, so _player_upgrade can restore it
    /// when the panel closes.
    /// </summary>
    bool readyOn;
    public Transform playerInfoT;
    /// <summary>
    /// Keeps _check_Player_Information to a single loop.
    /// </summary>
    bool checkPITimeOn;
    public GameObject finding;
    public GameObject localPort;
    public ChoosePort choosePort;
    public GameObject cup;
    /// <summary>
    /// Stamp shared by _flashText, _disconnected and _setPlayerInfo. A newer stamp ends the
    /// animation loop of any of them that is running.
    /// </summary>
    float setPlayerTime;
    /// <summary>
    /// The latest opponent info received. It is null while searching, in challenge mode and after a
    /// disconnect.
    /// </summary>
    public playerInfo lastPlayer;
    public virtual void  Start (){
        // On a 1080 px screen moveFix is 1, so a 90 px drag turns a stage 90 degrees. On a 2160 px
        // screen the same turn takes 180 px.
        touchFix= 1f/Screen.height;
        moveFix= 1080f/Screen.height;
        data.Game.server.allReset();
        data.Game.selection = this;
        cam= data.player.camera;
        // Fresh stage objects must exist before _iniStage fills them in.
        PG= new stage[]{new stage(),new stage()};
        StartCoroutine(_check_Player_Information());
        readyR.gameObject.active= false;
        upgradeS.gameObject.SetActiveRecursively(false);
        foreach (Renderer button in  languageButtons){
            // Unity names runtime material copies with an " (Instance)" suffix. Stripping it gives
            // SetTexture the base material name for slots 1 and 2.
            data.Game.sys.SetTexture(button,1,button.materials[1].name.Replace(" (Instance)",string.Empty));
            data.Game.sys.SetTexture(button,2,button.materials[2].name.Replace(" (Instance)",string.Empty));
        }
        data.Game.sys.SetTexture(stageNameR,1,data.Game.menu.chooseName);
        // Material slots 1 to 3 of the player info panel and the skill board get the same
        // treatment.
        for (int x=1;x <4;x++){
            data.Game.sys.SetTexture(playerInfoT.renderer,x,playerInfoT.renderer.materials[x].name.Replace(" (Instance)",string.Empty));
            data.Game.sys.SetTexture(this.skillBoard.gameObject.renderer,x,this.skillBoard.gameObject.renderer.materials[x].name.Replace(" (Instance)",string.Empty));
        }
        // Stage 0 is set up first. After both calls, touchId is left at 1.
        _iniStage(0);
        _iniStage(1);
        StartCoroutine(multiplayer());
    }
    public virtual void  Update (){
        // Input is ignored while either flag is off or the store is open. _player_next clears
        // canSelect for the length of a turn, so presses during a turn are dropped.
        if(data.player.canTouch && data.player.canSelect && !IAP.store){
            // Mouse input is read only when there are no touches. With touches, only the first one
            // counts, and Stationary is handled like Moved.
            if (Input.touchCount==0){
                if (Input.GetKeyDown(KeyCode.Mouse0)){
                    _key_Down(Input.mousePosition);
                }else if (Input.GetKey(KeyCode.Mouse0)){
                    _key_Move(Input.mousePosition);
                }else if (Input.GetKeyUp(KeyCode.Mouse0)){
                    StartCoroutine(_key_Up(Input.mousePosition));
                }
            }else{
                Touch touch= Input.touches[0];
                switch (touch.phase){
                     case TouchPhase.Began:
                        _key_Down(touch.position);
                        break;
                     case TouchPhase.Stationary:
                     case TouchPhase.Moved:
                        _key_Move(touch.position);
                        break;
                     case TouchPhase.Canceled:
                     case TouchPhase.Ended:
                        StartCoroutine(_key_Up(touch.position));
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Only colliders on layer 12 within 100 units respond. A press on a stage zeroes its
    /// resetTime, which ends any _player_next or _player_reset loop running on it. The press also
    /// stores the current angle as the base the drag is measured from.
    /// </summary>
    public virtual void  _key_Down ( Vector2 pos  ){
        firstTouch= lastTouch= pos;
        if (Physics.Raycast(cam.ScreenPointToRay(pos),out hit,100) && hit.transform.gameObject.layer == 12){
            string touchTag= hit.transform.tag;
            if (touchTag == "Menu"){
                // The action button maps to 0 and any other menu button maps to 1. _key_Up then
                // checks canSlip on that stage.
                touchId= (hit.transform==action)? 0:1;
            }else if (touchTag=="Player"){
                touchId= (hit.transform==PG[0].root)? 0:1;
                PG[touchId].resetTime=0;
                PG[touchId].angleKeep=PG[touchId].angleNow;
            }
        }
    }
    public virtual void  _key_Move ( Vector2 pos  ){
        if (lastTouch!= pos){
            lastTouch= pos;
            // The drag turns the pressed stage by the horizontal distance from the press point, at
            // moveFix degrees per pixel, so dragging left raises the angle. The ids are recomputed
            // after every step.
            if (PG[touchId].canSlip && hit.transform && hit.transform.tag=="Player"){
                _setAngle(touchId,PG[touchId].angleKeep+(firstTouch.x-pos.x)*moveFix);
                _now_ID(touchId);
            }
        }
    }
    /// <summary>
    /// Acts on the object hit at press time. On a stage, a release at least moveMax screen heights
    /// away horizontally is a drag and snaps the stage to the nearest character. Anything shorter
    /// is a tap and steps one character toward the tapped side.
    /// </summary>
    public virtual IEnumerator _key_Up ( Vector2 pos  ){
        if (PG[touchId].canSlip && hit.transform){
            string touchTag= hit.transform.tag;
            if (touchTag == "Player"){
                if (Mathf.Abs(firstTouch.x-pos.x)*touchFix >=moveMax){
                    StartCoroutine(_player_reset(touchId));
                }else{
                    // Tapping left of the stage's centre passes true, which turns the stage to a
                    // higher angle.
                    StartCoroutine(_player_next(touchId,(hit.point.x<hit.transform.position.x)));
                }
            }else if (touchTag == "Menu"){
                bool shake= false;
                switch (hit.transform.name){
                     case "action":
                        // The action button faces 0 degrees while the selected character is locked
                        // and 180 once it is unlocked, as set in _player_change and
                        // _player_unlock. Its angle therefore decides between buying and opening
                        // upgrades.
                        if (action.localEulerAngles.y < 90){
                            _player_unlock();
                        }else{
                            _player_upgrade(! upgradeShow);
                        }
                        break;
                     case "play":
                        int mode= data.Game.mode;
                        if (mode == state.challenge){
                            // makeChallenge runs before the yield. Yielding its bool result only
                            // delays gameStart by one frame.
                            yield return makeChallenge();
                            data.Game.menu.gameStart();
                        }else if (mode == state.single){
                            data.Game.menu.gameStart();
                        }else{
                            data.Game.server.StartCoroutine(data.Game.server.gameStart());
                        }
                        break;
                     case "back":
                        data.Game.server.gameQuit();
                        break;
                     default:
                        // Any other menu button is an upgrade option. A false result from
                        // upgradeS.select shakes the button instead of bouncing it, and player
                        // info is sent in either case.
                        if (! upgradeS.select(hit.transform,data.player.agent[0].setting.priceUp)){
                            shake= true;
                        }
                        _sendPlayerInfo();
                        break;
                }
                if (!shake){
                    StartCoroutine(_button_jump(hit.transform));
                }else{
                    StartCoroutine(_button_shake(hit.transform));
                }
            }
        }
    }
    /// <summary>
    /// Scales the button from 1 up to 1.2 and back along half a sine wave. At 28 units per second,
    /// the half period of PI takes about 0.11 s. A newer jump or shake rewrites buttonTime and
    /// stops this loop, and the scale is then reset to 1.
    /// </summary>
    public virtual IEnumerator _button_jump ( Transform trans  ){
        buttonTime= Time.time;
        yield return new WaitForEndOfFrame();
        float time= 0;
        Vector3 end= Vector3.one*1.2f;
        float keepTime= buttonTime;
        while (keepTime== buttonTime && time< Mathf.PI){
            time+=28*Time.deltaTime;
            trans.localScale=Vector3.Lerp(Vector3.one,end,Mathf.Sin(time));
            yield return new WaitForFixedUpdate();
        }
        trans.localScale=Vector3.one;
    }
    /// <summary>
    /// At 18 units per second the loop lasts about 0.17 s, and sin(time*2) swings the button 0.2
    /// units either side twice. The starting x is restored at the end, including when a newer
    /// button animation cuts the loop short.
    /// </summary>
    public virtual IEnumerator _button_shake ( Transform trans  ){
        buttonTime= Time.time;
        yield return new WaitForEndOfFrame();
        data.Game.manager.sound(17);
        float time= 0;
        float keepX= trans.localPosition.x;
        float keepTime= buttonTime;
        while (keepTime== buttonTime && time< Mathf.PI){
            time+=18*Time.deltaTime;
            trans.localPosition=new Vector3(keepX+0.2f*Mathf.Sin(time*2) ,trans.localPosition.y,trans.localPosition.z);
            yield return new WaitForFixedUpdate();
        }
        trans.localPosition=new Vector3(keepX ,trans.localPosition.y,trans.localPosition.z);
    }
    public virtual void  _iniStage ( int id  ){
        touchId= id;
        // In challenge mode stage 1 gets no turntable, and _challenge places a cup model on its
        // anchor instead.
        if (id == 0 || data.Game.mode != state.challenge){
            // The stage is parented to its anchor point so it follows that anchor's transform.
            PG[id].root=((GameObject)Instantiate(qj,point[id].position,point[id].rotation)).transform;
            PG[id].root.parent= point[id];
            PG[id].qi=PG[id].root.Find("stage");
            PG[id].point=new Transform[]{PG[id].qi.Find("front"),PG[id].qi.Find("back")};
            PG[id].iconRoot=PG[id].root.Find("dock");
            PG[id].locker=PG[id].root.Find("dock/locker");
            PG[id].arrow=new Transform[]{PG[id].root.Find("dock/arrow_left"),PG[id].root.Find("dock/arrow_right")};
            PG[id].nameText= (TextMesh)PG[id].root.Find("dock/name").GetComponent(typeof(TextMesh));
            PG[id].icons= (Transform[])_ini_points(id).ToBuiltin(typeof(Transform));
            // Counter-rotates the icon dock by the anchor's local rotation.
            PG[id].iconRoot.localEulerAngles=-(point[id].localEulerAngles);
            // The stage material is copied so the blue and red tints stay separate per stage.
            PG[id].qi.renderer.material=(Material)Instantiate(PG[id].qi.renderer.material);
            PG[id].qi.renderer.material.color= id==0?Color.blue:Color.red;
        }
        // Stage 0, and stage 1 in single mode, start on the saved character. Each character spans
        // 180 degrees, and the id's parity picks the model point. For example, id 3 gives angle
        // 540 and point 1 (back).
        if (id == 0 || data.Game.mode==state.single){
            PG[id].ID[0]=data.player.id[id];
            _setAngle(id,PG[id].ID[0]*180);
            _player_set(id,PG[id].ID[0]-(int)(Mathf.Floor(PG[id].ID[0]/2))*2,0);
            data.player._agent(id,PG[id].ID[0]);
            _player_change(id);
            _player_arrowUpdate(id,PG[id].angleNow);
        }else{
            int mode= data.Game.mode;
            if (mode == state.challenge){
                _challenge();
            }else if (mode == state.bluetooth || mode == state.local || mode == state.wifi){
                Destroy(PG[id].root.collider);
                Destroy(PG[id].locker.gameObject);
                Destroy(PG[id].arrow[0].gameObject);
                Destroy(PG[id].arrow[1].gameObject);
                StartCoroutine(_flashText(data.Game.server.searchText));
            }
        }
    }
    /// <summary>
    /// Builds data.playerAsset.sum icons by cloning dock/point sum-1 times. The original comes
    /// first, so the array index matches the character id that _player_change and _setPlayerInfo
    /// highlight. Clones are named with a suffix counting down from sum-1 to 1.
    /// </summary>
    public virtual UnityScript.Lang.Array _ini_points ( int id  ){
        int copies= data.playerAsset.sum-1;
        Transform org= PG[id].root.Find("dock/point");
        UnityScript.Lang.Array ps= new UnityScript.Lang.Array();
        ps.Push(org);
        while (copies-->0){
            Transform t= (Transform)Instantiate(org,org.position,org.rotation);
            t.name= org.name+(copies+1);
            t.parent= org.parent;
            ps.Push(t);
        }
        // The row is 0.3 units per icon, capped at 2.28, centred on the original's position and
        // laid out from positive to negative local x. Icon size equals the spacing. For example,
        // sum 5 gives width 1.5, spacing 0.375 and x from +0.75 to -0.75. Sum 10 hits the cap, so
        // the spacing is about 0.253.
        float range= data.playerAsset.sum*0.3f;
        if (range >2.28f){
            range=2.28f;
        }
        Vector3 pos= org.localPosition+new Vector3(range * 0.5f,0,0);
        Vector3 scale= Vector3.one*range/(data.playerAsset.sum-1);
        float move= range/(data.playerAsset.sum-1);
        foreach( Transform t in ps  ){
            t.localPosition=pos;
            t.localScale=scale;
            pos-=new Vector3(move,0,0);
        }
        return ps;
    }
    /// <summary>
    /// Replaces the model on point posID (0 front, 1 back) with the character in ID[setID] (0
    /// current, 1 neighbour).
    /// </summary>
    public virtual void  _player_showNew ( int id, int posID, int setID  ){
        if (PG[id].player[posID]){
            Destroy(PG[id].player[posID].gameObject);
        }
        PG[id].player[posID]= data.player._newPlayer(PG[id].ID[setID],PG[id].point[posID]);
    }
    /// <summary>
    /// Turns the stage angle into character indices. The current character is the nearest multiple
    /// of 180, and round is the index of the next multiple above, so it changes each time the angle
    /// crosses a multiple of 180. For example, angleNow 200 gives now 1 and round 2, while 170
    /// gives round 1.
    /// </summary>
    public virtual void  _now_ID ( int id  ){
        float angle= PG[id].angleNow/180;
        int now= (int)Mathf.Floor(angle+0.5f);
        // Second visible character: the neighbour on the side the turntable is leaning toward. At
        // angleNow 200, now is 1 and the offset +20 gives neighbour 2; at 160 it gives 0.
        int neighbour= (int)Mathf.Floor(now+(PG[id].angleNow-(now*180)>=0?1:-1));
        int round= (int)Mathf.Floor(angle+1);
        // All three values are wrapped into 0..sum-1 by adding or subtracting sum, so -1 becomes
        // sum-1.
        while (now <0){
            now+= data.playerAsset.sum;
        }
        while (now>=data.playerAsset.sum){
            now-= data.playerAsset.sum;
        }
        while (neighbour <0){
            neighbour+= data.playerAsset.sum;
        }
        while (neighbour>=data.playerAsset.sum){
            neighbour-= data.playerAsset.sum;
        }
        while (round <0){
            round+= data.playerAsset.sum;
        }
        while (round>=data.playerAsset.sum){
            round-= data.playerAsset.sum;
        }
        PG[id].ID[0]=now;
        PG[id].ID[1]=neighbour;
        PG[id].idRound=round;
        _player_change(id);
    }
    /// <summary>
    /// The heavy work runs only when the current character differs from keepID, so calling this on
    /// every drag step is cheap. Even ids sit on the front point and odd ids on the back, so a half
    /// turn moves to the next character.
    /// </summary>
    public virtual void  _player_change ( int id  ){
        int nowID= PG[id].ID[0];
        int posID= nowID-(int)(Mathf.Floor(nowID/2))*2;
        if (PG[id].keepID!=nowID){
            PG[id].keepID=nowID;
            for (int x=0;x < PG[id].icons.Length;x++){
                var color= PG[id].icons[x].renderer.material.color;
                // Shows the current icon at full alpha and dims the rest to 0.2.
                color.a= (x==nowID)? 1:0.2f;
                PG[id].icons[x].renderer.material.color= color;
            }
            var v3= PG[id].locker.localEulerAngles;
            // The locker is turned to 180 for unlocked characters and to 0 for locked ones. The
            // action button copies that angle below.
            v3.y= ! data.playerAsset.list[nowID].locked ? 180:0;
            PG[id].locker.localEulerAngles= v3;
            PG[id].nameText.text= data.playerAsset.list[nowID].name;
            data.player._agent(id,nowID,PG[id].player[posID]);
            if (touchId == 0){
                var v31= action.localEulerAngles;
                v31.y= PG[id].locker.localEulerAngles.y;
                action.localEulerAngles= v31;
                // For an unlocked character the price shown is the upgrade price, or 0 once
                // upgradeS reports full. For a locked character it is the purchase price.
                price.text= data.Game.sys.changeNumber((!data.playerAsset.list[nowID].locked)?(!upgradeS.isFull())?data.player.agent[0].setting.priceUp:0:data.playerAsset.list[nowID].price);
            }
            // While upgrades are open, row 1 shows the local character's maximum skill, and
            // picking a locked character closes the panel. Otherwise, this stage's row shows the
            // current skill for stage 0 and the minimum for stage 1.
            if (upgradeShow){
                this.skillBoard.setSkill(1,data.player.agent[0].setting.skill.max);
                if (data.playerAsset.list[nowID].locked){
                    _player_upgrade(false);
                }
            }else{
                this.skillBoard.setSkill(id,id!=0?data.player.agent[id].setting.skill.min:data.player.agent[id].setting.skill.now);
            }
            upgradeS.refresh();
            _sendPlayerInfo();
        }
        // Each time the angle crosses a multiple of 180, the neighbour is rebuilt on the point
        // opposite the current character's, so that point holds ID[1].
        if (PG[id].keepIdRound!=PG[id].idRound){
            PG[id].keepIdRound=PG[id].idRound;
            _player_set(id,1-posID,1);
        }
    }
    /// <summary>
    /// After ID[setID] is placed on posID, the other point is rebuilt with the other id only if a
    /// model is already there and its name differs from that character's asset name.
    /// </summary>
    public virtual void  _player_set ( int id, int posID, int setID  ){
        _player_showNew(id,posID,setID);
        posID=1-posID;
        setID=1-setID;
        if (PG[id].player[posID] && PG[id].player[posID].name != data.playerAsset.list[PG[id].ID[setID]].name){
            _player_showNew(id,posID,setID);
        }
    }
    /// <summary>
    /// In single mode the NPC stage copies stage 0's angles, follows the same interpolation and
    /// updates its own ids. In other modes this does nothing.
    /// </summary>
    public virtual void  _player_NPC ( float start, float time  ){
        if (data.Game.mode == state.single){
            PG[1].angleNow= PG[0].angleNow;
            PG[1].angleGoto= PG[0].angleGoto;
            PG[1].angleKeep= _setAngle(1,Mathf.Lerp(start,PG[1].angleGoto,time));
            _now_ID(1);
        }
    }
    /// <summary>
    /// Turns the stage by one character and blocks slips and selection until the turn finishes.
    /// From a rest angle of 180, true gives floor(450/180)*180 = 360 and false gives
    /// floor(90/180)*180 = 0.
    /// </summary>
    public virtual IEnumerator _player_next ( int id, bool state  ){
        if (PG[id].canSlip){
            PG[id].canSlip= data.player.canSelect= false;
            PG[id].resetTime= Time.time;
            PG[id].angleGoto= Mathf.Floor((PG[id].angleNow + (state?270:-90))/180)*180;
            // A target below angleMin becomes 0 with the start set to angleMin. A target above
            // angleTop becomes angleMax with the start set to angleTop.
            if (PG[id].angleGoto < data.playerAsset.angleMin){
                PG[id].angleGoto= 0;
                PG[id].angleNow= data.playerAsset.angleMin;
            }else if (PG[id].angleGoto > data.playerAsset.angleTop){
                     PG[id].angleGoto= data.playerAsset.angleMax;
                     PG[id].angleNow= data.playerAsset.angleTop;
            }
            _player_arrowUpdate(id,PG[id].angleGoto);
            StartCoroutine(_player_colorLerp(PG[id].qi.renderer.material,id==0?Color.blue:Color.red));
            float time= 0;
            // Every turn runs at 360 degrees per second, so a 180 degree step takes 0.5 s.
            float speed= 360/Mathf.Abs(PG[id].angleGoto - PG[id].angleNow);
            float start= PG[id].angleNow;
            float keepTime= PG[id].resetTime;
            data.Game.manager.sound(19);
            while (time<1){
                // Stops when resetTime changes, for example when _key_Down sets it to 0 or
                // _player_reset writes a new time.
                if (PG[id].resetTime!=keepTime){
                    yield break;
                }
                time+= Time.deltaTime*speed;
                PG[touchId].angleKeep=_setAngle(id,Mathf.Lerp(start,PG[id].angleGoto,time));
                _now_ID(id);
                if (id == 0){
                    _player_NPC(start,time);
                }
                yield return new WaitForFixedUpdate();
            }
            // Lands exactly on the target and re-enables input.
            PG[touchId].angleKeep=PG[id].angleNow= PG[id].angleGoto;
            PG[id].canSlip= data.player.canSelect= true;
        }
    }
    /// <summary>
    /// Snaps the stage to the nearest multiple of 180 at 180 degrees per second. For example, 250
    /// gives floor(340/180)*180 = 180, a 70 degree turn taking about 0.39 s. Unlike _player_next,
    /// it leaves canSlip and canSelect unchanged and does not recompute the ids itself.
    /// </summary>
    public virtual IEnumerator _player_reset ( int id  ){
        PG[id].resetTime= Time.time;
        PG[id].angleGoto= Mathf.Floor((PG[id].angleNow+90)/180)*180;
        float time= 0;
        float speed= 180/Mathf.Abs(PG[id].angleGoto - PG[id].angleNow);
        float nowAngle= PG[id].angleNow;
        float keepTime= PG[id].resetTime;
        _player_arrowUpdate(id,PG[id].angleGoto);
        StartCoroutine(_player_colorLerp(PG[id].qi.renderer.material,id==0?Color.blue:Color.red));
        data.Game.manager.sound(6);
        while (time<1){
            if (keepTime!=PG[id].resetTime){
                yield break;
            }
            time+= Time.deltaTime*speed;
            _setAngle(id,Mathf.Lerp(nowAngle,PG[id].angleGoto,time));
            if (id == 0){
                _player_NPC(nowAngle,time);
            }
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// Shows the left arrow above 0 degrees and the right arrow below angleMax. The null checks
    /// skip arrows destroyed on network stage 1.
    /// </summary>
    public virtual void  _player_arrowUpdate ( int id, float angle  ){
        if (PG[id].arrow[0]){
            PG[id].arrow[0].gameObject.active=angle>0;
        }
        if (PG[id].arrow[1]){
            PG[id].arrow[1].gameObject.active=angle<data.playerAsset.angleMax;
        }
    }
    /// <summary>
    /// Buys the character selected on stage 0. On success it turns the action button and locker to
    /// the unlocked 180, shows the upgrade price, rebuilds the model and saves. In single mode
    /// stage 1 is refreshed too when it shows the same character. On failure _player_moneyChange
    /// has already opened the store, and an open upgrade panel is closed.
    /// </summary>
    public virtual void  _player_unlock (){
        int id1= PG[0].ID[0];
        int id2= PG[1].ID[0];
        if (_player_moneyChange(data.playerAsset.list[id1].price)){
            data.playerAsset.list[id1].locked=false;
            int angle=180;
            var v3x= action.localEulerAngles;
            v3x.y= angle;
            action.localEulerAngles= v3x;
            var v3y= PG[0].locker.localEulerAngles;
            v3y.y= angle;
            PG[0].locker.localEulerAngles= v3y;
            price.text= data.Game.sys.changeNumber(data.player.agent[0].setting.priceUp);
            // id1 mod 2 picks the point the character is shown on.
            _player_showNew(0,id1-(int)(Mathf.Floor(id1/2))*2,0);
            if (data.Game.mode == state.single && id2==id1){
                var v31= PG[1].locker.localEulerAngles;
                v31.y= angle;
                PG[1].locker.localEulerAngles= v31;
                _player_showNew(1,id2-(int)(Mathf.Floor(id2/2))*2,0);
            }
            data.Game.sys.StartCoroutine(data.Game.sys.save());
            _sendPlayerInfo();
       }else if (upgradeShow){
            _player_upgrade(false);
       }
    }
    /// <summary>
    /// Spends change if the balance covers it, animating the display from the old balance to the
    /// value IAP.moneyChange returns. The amount is cast to int for the deduction. If the balance
    /// is short, the store opens and false is returned.
    /// </summary>
    public virtual bool _player_moneyChange ( float change  ){
        int keep= IAP.money;
        if (IAP.money >= change){
            StartCoroutine(moneyChange(keep,IAP.moneyChange((int)(-1*change))));
            data.Game.manager.sound(16);
            return true;
        }else{
            openStore();
            data.Game.manager.sound(17);
            return false;
        }
    }
    public virtual void  openStore (){
        data.Game.menu.makeStore();
    }
    /// <summary>
    /// Waits one second, then opens the store for post "0". Any other value does nothing.
    /// </summary>
    public virtual IEnumerator buttonIndex ( string post  ){
        yield return new WaitForSeconds(1);
        switch (post){
         case "0":
            data.Game.menu.makeStore();
            break;
         default:
            break;
        }
    }
    /// <summary>
    /// Counts the money display from start to end over 0.5 s. The last step is drawn with time at 1
    /// or more, so it ends on end unless a newer call cuts it short.
    /// </summary>
    public virtual IEnumerator moneyChange ( int start, int end  ){
        moneyChangeTime= Time.time;
        float keepTime= moneyChangeTime;
        float time= 0;
        while (keepTime== moneyChangeTime && time<1){
            time+=2*Time.deltaTime;
            money.text=data.Game.sys.changeNumber((int)Mathf.Lerp(start,end,time));
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// Toggles between the selection buttons and the upgrade panel. While the panel is open, skill
    /// row 1 shows the local maximum. When closed, it shows the NPC's minimum in single mode, the
    /// opponent's skill when connected, or the one-argument form otherwise.
    /// </summary>
    public virtual void  _player_upgrade ( bool stateShow  ){
        upgradeShow= stateShow;
        data.Game.manager.sound(!upgradeShow?7:20);
        if (data.Game.mode == state.single){
            this.skillBoard.setSkill(1,!upgradeShow?data.player.agent[1].setting.skill.min:data.player.agent[0].setting.skill.max);
        }else if (UnityEngine.Network.connections.Length != 0){
            this.skillBoard.setSkill(1,!upgradeShow?lastPlayer.skill:data.player.agent[0].setting.skill.max);
        }else{
            if (upgradeShow){
                this.skillBoard.setSkill(1,data.player.agent[0].setting.skill.max);
            }else{
                this.skillBoard.setSkill(1);
            }
        }
        if (PG[1].root){
            // Stage 1 moves 100 units along local x while the panel is open and returns to its
            // anchor when the panel closes.
            PG[1].root.localPosition= !upgradeShow?Vector3.zero:new Vector3(-100,0,0);
        }
        buttons.SetActiveRecursively(!upgradeShow);
        playerInfoT.gameObject.SetActiveRecursively(!upgradeShow);
        upgradeS.gameObject.SetActiveRecursively(upgradeShow);
        if (!upgradeShow){
            // Closing restores the ready indicator to the state _showReady last set.
            readyR.gameObject.active= readyOn;
        }
    }
    /// <summary>
    /// Fades the stage from white to its colour over 1 s. lerpTime is shared by both stages, so a
    /// newer fade on either one stops this one, which then jumps straight to its final colour.
    /// </summary>
    public virtual IEnumerator _player_colorLerp ( Material mat, Color color  ){
        lerpTime= Time.time;
        float time= 0;
        float keepTime= lerpTime;
        while (keepTime==lerpTime && time<1){
            time+=Time.deltaTime;
            mat.color=Color.Lerp(Color.white,color,time);
            yield return new WaitForFixedUpdate();
        }
        mat.color=color;
    }
    /// <summary>
    /// With true, shows the ready indicator and pulses its alpha with sin(8 t) until the component
    /// is disabled or another call rewrites readyTime. With false, it only rewrites the stamp. Both
    /// paths end by hiding the indicator and clearing readyOn.
    /// </summary>
    public virtual IEnumerator _showReady ( bool state  ){
        readyTime= Time.time;
        yield return new WaitForEndOfFrame();
        if (state){ 
            readyOn= readyR.gameObject.active= true;
            float keepTime= readyTime;
            while (enabled && keepTime==readyTime){
                var color= readyR.material.color;
                color.a= Mathf.Sin(8*Time.time);
                readyR.material.color= color;
                yield return new WaitForFixedUpdate();
            }
        }
        readyOn=readyR.gameObject.active=false;
    }
    /// <summary>
    /// Plays clip on the agent's model if it is not already playing. The stage's other model goes
    /// to idle when it has more than one child and any clips.
    /// </summary>
    public virtual void  _playAnima ( int id, string clip  ){
        if (data.player.agent[id].root && data.player.agent[id].root.animation && !data.player.agent[id].root.animation.IsPlaying(clip)){
            data.player.agent[id].root.animation.Play(clip);
        }
        var clip1= "idle";
        if (PG[id].player[0] == data.player.agent[id].root){
            if (PG[id].player[1] && PG[id].player[1].childCount >1 && PG[id].player[1].animation.GetClipCount() != 0 && !PG[id].player[1].animation.IsPlaying(clip1)){
                PG[id].player[1].animation.Play(clip1);
            }
        }else if (PG[id].player[0] && PG[id].player[0].childCount >1 && PG[id].player[0].animation.GetClipCount() != 0 && !PG[id].player[0].animation.IsPlaying(clip1)){
                PG[id].player[0].animation.Play(clip1);
        }
    }
    /// <summary>
    /// Clamps the angle to [angleMin, angleTop], stores angleNow and rotates the turntable. It
    /// returns the clamped value so callers can keep it as angleKeep.
    /// </summary>
    public virtual float _setAngle ( int id, float angle  ){
        if (angle < data.playerAsset.angleMin){
            angle= data.playerAsset.angleMin;
        }else if (angle > data.playerAsset.angleTop){
            angle= data.playerAsset.angleTop;
        }
        PG[id].angleNow= angle;
        var v3= PG[id].qi.localEulerAngles;
        v3.y= angle;
        PG[id].qi.localEulerAngles= v3;
        return angle;
    }
    /// <summary>
    /// Polls once a second for as long as the component runs, but acts only while the menu is in
    /// the chooseRoom step. In bluetooth mode with no peers it reopens the peer picker. In the
    /// three network modes it runs the server, places the score panel and sends player info when a
    /// link exists.
    /// </summary>
    public virtual IEnumerator multiplayer (  ){
        while (true){
            yield return new WaitForSeconds(1);
            if (data.Game.menu.process==state.chooseRoom){
                int mode= data.Game.mode;
                if (mode == state.bluetooth){
                    if (GameKitManager.connectedPeers.Count==0){
                        GameKitBinding.showPeerPicker(false);
                    }
                }
                if (mode == state.bluetooth || mode == state.local || mode == state.wifi){
                    data.Game.server.run();
                    scoreShow();
                    if (UnityEngine.Network.connections.Length != 0 || GameKitManager.connectedPeers.Count != 0){
                        if (data.Game.server.enabled){
                            _sendPlayerInfo();
                        }
                    }
                }
            }
        }
    }
    public virtual void  scoreShow (  ){
        playerInfoT.localPosition=new Vector3(0,2.36f,0);
    }
    /// <summary>
    /// Refreshes money, score and win statistics once a second while enabled. Win rate is an
    /// integer percent, or 100 when no games were played: 3 wins and 1 loss give 4 games and 75%.
    /// Each text block is rank, rate and game count on three lines.
    /// </summary>
    public virtual IEnumerator _check_Player_Information (  ){
        if (! checkPITimeOn){
            checkPITimeOn= true;
            while (enabled){
                money.text= data.Game.sys.changeNumber(IAP.money);
                if (score){
                    score.text= data.Game.sys.changeNumber((int)(IAP.score));
                    long total= IAP.win+IAP.lose;
                    infoText[0].text= (IAP.rank+"\n"+(total <=0?100:(100*IAP.win/total))+"%\n"+total);
                    if (lastPlayer != null){
                        total= lastPlayer.win+lastPlayer.lose;
                        infoText[1].text= (lastPlayer.rank+"\n"+(total <=0?100:(100*lastPlayer.win/total))+"%\n"+total);
                    }
                }
                yield return new WaitForSeconds(1);
            }
        }
    }
    /// <summary>
    /// Ensures the front point of stage 1 holds the placeholder for the current mode and caches its
    /// ChoosePort component.
    /// </summary>
    public virtual void  _finding (  ){
        lastPlayer=null;
        GameObject placeholder= null;
        int mode= data.Game.mode;
        if (mode == state.wifi || mode == state.bluetooth){
            placeholder= finding;
        }else if (mode == state.local){
            placeholder= localPort;
        }
        // The placeholder prefab is swapped only when the mode needs a different one; bluetooth
        // searches with the wifi one.
        if (PG[1].player[0] && PG[1].player[0].name != placeholder.name){
            Destroy(PG[1].player[0].gameObject);
        }
        if (!PG[1].player[0]){
            PG[1].player[0]= ((GameObject)Instantiate(placeholder)).transform;
            // Instantiate adds a (Clone) suffix, so the clone is renamed to the prefab's name to
            // keep the name comparison above working.
            PG[1].player[0].name= placeholder.name;
            PG[1].player[0].parent= PG[1].point[0];
            PG[1].player[0].localPosition= PG[1].player[0].localEulerAngles= Vector3.zero;
        }
        choosePort= (ChoosePort)PG[1].player[0].gameObject.GetComponent(typeof(ChoosePort));
    }
    /// <summary>
    /// Places the cup prefab on anchor 1 as stage 1's root and labels its first child with
    /// data.badminton.CST plus one.
    /// </summary>
    public virtual void  _challenge (  ){
        lastPlayer=null;
        PG[1].root= ((GameObject)Instantiate(cup)).transform;
        ((TextMesh)PG[1].root.GetChild(0).GetComponent(typeof(TextMesh))).text= (data.badminton.CST+1).ToString();
        PG[1].root.name= cup.name;
        PG[1].root.parent= point[1];
        PG[1].root.localPosition= PG[1].root.localEulerAngles= Vector3.zero;
    }
    /// <summary>
    /// Turns stage 1 from the departed opponent back to the search placeholder. The old front model
    /// moves to the back point, and _flashText creates a new placeholder at the front through
    /// _finding. The turntable then swings from 180 to 0 over 0.5 s, after which the old model is
    /// destroyed.
    /// </summary>
    public virtual IEnumerator _disconnected (  ){
        StartCoroutine(_showReady(false));
        lastPlayer=null;
        if (PG[1].player[0] || PG[1].player[1]){
            setPlayerTime= Time.time;
            yield return new WaitForEndOfFrame();
            if (PG[1].player[1]){
                Destroy(PG[1].player[1].gameObject);
            }
            if (PG[1].player[0]){
                PG[1].player[1]= PG[1].player[0];
                PG[1].player[0]= null;
                PG[1].player[1].parent= PG[1].point[1];
                PG[1].player[1].localPosition= PG[1].player[1].localEulerAngles= Vector3.zero;
            }
            StartCoroutine(_flashText(data.Game.server.searchText));
            float time= 0;
            float keepTime= setPlayerTime;
            while (keepTime== setPlayerTime && time<1){
                time+=2*Time.deltaTime;
                var v3= PG[1].qi.localEulerAngles;
                v3.y= Mathf.Lerp(180,0,time);
                PG[1].qi.localEulerAngles= v3;
                yield return new WaitForFixedUpdate();
            }
            if (PG[1].player[1]){
                Destroy(PG[1].player[1].gameObject);
            }
        }
    }
    /// <summary>
    /// Always refreshes the placeholder through _finding, but starts flashing only if the name
    /// label does not already show info, so repeated calls do not stack loops. It clears the
    /// opponent stats, the icon highlight and, unless upgrades are open, the skill row. It then
    /// flashes the label with sin(3 t) until setPlayerTime changes and restores full alpha
    /// afterwards.
    /// </summary>
    public virtual IEnumerator _flashText ( string info  ){
        _finding();
        if (PG[1].nameText.text != info){
            PG[1].nameText.text= info;
            infoText[1].text= "---\n---\n---";
            if (! upgradeShow){
                this.skillBoard.setSkill(1);
            }
            foreach (Transform t in PG[1].icons){
                var color= t.renderer.material.color;
                color.a= 0.2f;
                t.renderer.material.color= color;
            }
            setPlayerTime= Time.time;
            Material mat= PG[1].nameText.renderer.material;
            float keepTime= setPlayerTime;
            while (keepTime== setPlayerTime){
                var color= mat.color;
                color.a= Mathf.Sin(3*Time.time);
                mat.color= color;
                yield return new WaitForFixedUpdate();
            }
            var color1= mat.color;
            color1.a= 1;
            mat.color= color1;
        }
    }
    /// <summary>
    /// Packs the local player's character, lock state, stats and current skill into a playerInfo
    /// and serializes it. This is the same serialized form that _setPlayerInfo(string) reads.
    /// </summary>
    public virtual string _getPlayerInfo (  ){
        playerInfo keep= new playerInfo();
        keep.name= data.player._agentName(0);
        keep.locked= data.player.agent[0].setting.locked;
        keep.id= data.player.agent[0].id;
        keep.score= (int)IAP.score;
        keep.rank= (int)IAP.rank;
        keep.win= (int)IAP.win;
        keep.lose= (int)IAP.lose;
        keep.skill= data.player.agent[0].setting.skill.now;
        return keep.Serialize();
    }
    /// <summary>
    /// The send runs as a coroutine on the server component, and only while that component is
    /// enabled.
    /// </summary>
    public virtual void  _sendPlayerInfo (  ){
        if (data.Game.server.enabled){
            data.Game.server.StartCoroutine(data.Game.server.sendPlayerInfo());
        }
    }
    /// <summary>
    /// Builds the challenge opponent as agent 1 in challenge mode and clears it otherwise. The
    /// result is always true.
    /// </summary>
    public virtual bool makeChallenge (  ){
        if (data.Game.mode == state.challenge){
            data.player.agent[1]= data.player.newChallenge();
        }else{
            data.player.cleanChallenge();
        }
        return true;
    }
    /// <summary>
    /// Registers the received opponent as agent 1 before the animation rebuilds its model.
    /// </summary>
    public virtual void  _setPlayerInfo ( string info  ){
        playerInfo player= playerInfo.Deserialize(info);
        data.player._agent(1,player);
        StartCoroutine(_setPlayerInfo(player));
    }
    /// <summary>
    /// Swaps the opponent's model: the current front model moves to the back point and the
    /// turntable is set to 180. A new model for player.id is then built on the front point and
    /// linked to agent 1.
    /// </summary>
    public virtual IEnumerator _setPlayerInfo ( playerInfo player  ){
        setPlayerTime= Time.time;
        yield return new WaitForEndOfFrame();
        if (PG[1].player[1]){
            Destroy(PG[1].player[1].gameObject);
        }
        if (PG[1].player[0]){
            PG[1].player[1]= PG[1].player[0];
            PG[1].player[0]= null;
            PG[1].player[1].parent= PG[1].point[1];
            PG[1].player[1].localPosition= PG[1].player[1].localEulerAngles= Vector3.zero;
        }
        var v31= PG[1].qi.localEulerAngles;
        v31.y= 180;
        PG[1].qi.localEulerAngles= v31;
        data.player.agent[1].root= PG[1].player[0]= data.player._newPlayer(player.id,PG[1].point[0],player.locked);
        if (! upgradeShow){
            this.skillBoard.setSkill(1,player.skill);
        }
        int x = 0;
        foreach (Transform t in PG[1].icons){
            var color= t.renderer.material.color;
            color.a= x==player.id?1:0.2f;
            t.renderer.material.color= color;
            x+=1;
        }
        PG[1].nameText.text= data.player._agentName(1);
        // Only a change of name, character or lock state updates lastPlayer and plays the 0.5 s
        // turn from 180 to 0. A repeat of the same info snaps straight to 0.
        if (lastPlayer == null || lastPlayer.name != player.name 
            || lastPlayer.id != player.id || lastPlayer.locked != player.locked ){
            lastPlayer= player;
            float time= 0;
            var keepTime= setPlayerTime;
            while (keepTime== setPlayerTime && time<1){
                time+= 2*Time.deltaTime;
                var v3z= PG[1].qi.localEulerAngles;
                v3z.y= Mathf.Lerp(180,0,time);
                PG[1].qi.localEulerAngles= v3z;
                yield return new WaitForFixedUpdate();
            }
        }else{
            var v3= PG[1].qi.localEulerAngles;
            v3.y= 0;
            PG[1].qi.localEulerAngles= v3;
        }
        // The old model that was moved to the back point is destroyed after the turn, or right
        // away when there was no turn.
        if (PG[1].player[1]){
            Destroy(PG[1].player[1].gameObject);
        }
    }
}
