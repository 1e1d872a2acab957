/*
 * Manages the upgrade screen for player agent 0. Each of three skillDot slots, for power, stamina
 * and speed, shows a level from 0 to 10 as a ring of dot objects. select charges money and raises
 * a level, then saves and calls refresh. refresh redraws the dots with setLevel and updates slot 0
 * of the selection screen's skill board.
 */
using UnityEngine;

[System.Serializable]
public class upgrade: MonoBehaviour
{
 public GameObject dot;
 public skillDot[] skillT;
 
 public void refresh()
 {
  data.player._exchange_SkillLevel(data.player.agent[0].setting);
  playerSkill level = data.player.agent[0].setting.level;
  
  setLevel(skillT[0].transform,(int)level.power);
  setLevel(skillT[1].transform,(int)level.stamina);
  setLevel(skillT[2].transform,(int)level.speed);
  
  data.Game.selection.skillBoard.setSkill(0,data.player.agent[0].setting.skill.now);
 }
 
 public void setScale(Vector3 scale)
 {
  skillT[0].transform.localScale = skillT[1].transform.localScale = skillT[2].transform.localScale = scale;
 }
 
 public bool select(Transform trans,int price)
 {
  if(!data.player.agent[0].setting.locked)
  {
   playerSkill PS = data.player.agent[0].setting.level;
   
   if(trans == skillT[0].transform)
   {
    // The money check runs only below level 10, so a full skill is never charged for.
    if(!(PS.power>=10) && data.Game.selection._player_moneyChange(price)) PS.power += 1;
    else return false;
   }
   else
   if(trans == skillT[1].transform)
   {
    if(!(PS.stamina>=10) && data.Game.selection._player_moneyChange(price)) PS.stamina += 1;
    else return false;
   }
   else
   if(trans == skillT[2].transform)
   {
    if(!(PS.speed>=10) && data.Game.selection._player_moneyChange(price)) PS.speed += 1;
    else return false;
   }

   data.Game.sys.StartCoroutine(data.Game.sys.save());
   refresh();
   
   return true;
  }
  else return false;
    }
    
    public bool isFull()
    {
     return data.player.agent[0].setting.level.power == 10 &&
  data.player.agent[0].setting.level.stamina == 10 &&
  data.player.agent[0].setting.level.speed == 10;
    }

    public void setLevel(Transform SK,int level)
 {
  skillDot Pick=null;

  if(SK == skillT[0].transform) Pick = skillT[0];
  else
  if(SK == skillT[1].transform) Pick = skillT[1];
  else
  if(SK == skillT[2].transform) Pick = skillT[2];
  
  // The dots are rebuilt only when the current dot count differs from the level. Level 0 leaves no
  // root.
  if((Pick.root ? Pick.root.childCount : 0) != level)
  {
   if(Pick.root) Destroy(Pick.root.gameObject);
   if(level!=0)
   {
    Pick.root = new GameObject("levels").transform;
    Pick.root.parent = SK;
    Pick.root.localPosition = Pick.root.localEulerAngles = Vector3.zero;
    Pick.root.localScale = Vector3.one;
    
    while(level-->0)
    {
     Transform go = ((GameObject)Instantiate(dot,Pick.root.position,Pick.root.rotation)).transform;
     
     go.parent = Pick.root;
     // level has already been decremented here, so the dots fill 36-degree steps. For level 3, the
     // rotations are 288, 324 and 360.
     float rot = (10-level)*36;
     Vector3 lEA = go.localEulerAngles;
     go.localEulerAngles = new Vector3(lEA.x,lEA.y,rot);
     go.localScale = Pick.root.localScale;
     // New dots copy this object's active state.
     go.gameObject.active = gameObject.active;
    }
   }
  }
 }
}

/// <summary>
/// Pairs a clickable transform with the root object that holds its level dots.
/// </summary>
[System.Serializable] public class skillDot
{
 public Transform transform,root;
}
