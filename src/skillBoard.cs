/*
 * Draws two hexagonal skill charts as child meshes, one blue and one red, and animates their outer
 * corners to show a player's skill profile. Start builds both boards through makeBoard. setSkill
 * turns speed, power and stamina into seven radii and starts a coroutine that moves the mesh
 * vertices toward them. Each board keeps a start timestamp, so a newer setSkill call on the same
 * board ends the older animation.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class skillBoard : MonoBehaviour
{
 private MeshFilter[] playerBar = new MeshFilter[2];
 private float[] setSkillTime = new float[2];
 private playerSkill top = new playerSkill();
 
 public Material skillMat;
 
 public void Start()
 {
  Vector3 L = transform.localScale;
  // The boards are built at unit scale, and the parent's scale is put back once they exist.
  transform.localScale = Vector3.one;
  
  int sum = 6;
  playerBar[0] = makeBoard(sum,new Color(0,0,1,1),-0.01f);
  playerBar[1] = makeBoard(sum,new Color(1,0,0,1),-0.01f);
  
  transform.localScale = L;
 }
 
 public void setSkill(int id,playerSkill thisSkill)
 {
  float V1 = thisSkill.speed / top.speed;
  float V2 = thisSkill.power / top.power;
  float V3 = thisSkill.stamina / top.stamina;
  
  // Seven radii: slot 0 is the centre, the even slots are power, stamina and speed, and each odd
  // slot is a third of the sum of its neighbours, e.g. V1=0.6 and V2=0.9 give 0.5.
  float[] skill = new float[7]{0,(V1+V2)*0.3333333f,V2,(V2+V3)*0.3333333f,V3,(V3+V1)*0.3333333f,V1};
  StartCoroutine(setSkill(id,skill));
 }
 
 public void setSkill(int id){ StartCoroutine(setSkill(id,new float[7]{0,0.01f,0.01f,0.01f,0.01f,0.01f,0.01f})); }
 
 public IEnumerator setSkill(int id,float[] skill)
 {
  while(!playerBar[id]) yield return new WaitForFixedUpdate();
  
  setSkillTime[id] = Time.time;
  
  /* meshStart */
  Vector3[] start = playerBar[id].mesh.vertices;
  
  /* meshEnd */
  Vector3[] end = new Vector3[skill.Length];
  
  // With seven values this is 60 degrees, and corner i sits at (i-2)*60 degrees, so slot 2 points
  // straight up.
  float offsetX = (Mathf.PI*2.0f) / (skill.Length-1);
  
  for(int i=1;i<skill.Length;i++)
  {
   float rotX = (i-2) * offsetX;
   end[i] = new Vector3(Mathf.Sin(rotX),Mathf.Cos(rotX),0) * skill[i];
  }
  
  /* make Good */
  float time = 0;
  float keepTime = setSkillTime[id];
    
  // The loop ends once time reaches 1, or sooner if a newer call restamps this board.
  while( keepTime == setSkillTime[id] && time < 1)
  {
   time += Time.deltaTime;
   // Each step lerps from the vertices it has already moved, so the motion eases out. Vertex 0,
   // the centre, is never touched.
   for(int i=1;i<start.Length;i++) start[i] = Vector3.Lerp(start[i],end[i],time);
   playerBar[id].mesh.vertices = start;
   
   yield return new WaitForFixedUpdate();
  }
 }

 public MeshFilter makeBoard(int sum,Color color,float offset)
 {
  Mesh mesh = new Mesh();
  
  Array ver = new Array();    Array uvs = new Array();    Array cols = new Array();    Array tri = new Array();
  
  ver.Push(Vector3.zero);    uvs.Push(Vector2.zero);    cols.Push(color);
  
  for(int j=0;j<sum;j++)
  {
   float rot = j * 2*Mathf.PI * 360 / sum / 360;
   // The last triangle wraps back to corner 1, which closes the fan around vertex 0.
   int N = (j+2)>sum ? 1 : (j+2);
   Vector2 vert = new Vector2(Mathf.Sin(rot),Mathf.Cos(rot))*0.1f;
   
   uvs.Push(new Vector2(1,1));
   ver.Push(new Vector3(vert.x,vert.y,0));
   cols.Push(color);
   
   tri.Push(0,j+1,N);
  }
  
  mesh.vertices = (Vector3[])ver.ToBuiltin(typeof(Vector3));
  mesh.uv = (Vector2[])uvs.ToBuiltin(typeof(Vector2));
  mesh.colors = (Color[])cols.ToBuiltin(typeof(Color));
  mesh.triangles = (int[])tri.ToBuiltin(typeof(int));
  mesh.RecalculateNormals();
  
  GameObject go = new GameObject("skill");
  go.transform.parent = this.transform;
  go.transform.localEulerAngles = Vector3.zero;
  go.transform.localPosition = new Vector3(0,0,offset);
  
  MeshFilter mf = (MeshFilter)go.AddComponent(typeof(MeshFilter));
  MeshRenderer mr = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
  
  mf.mesh = mesh;
  mr.material = (Material)Instantiate(skillMat);
  
  return mf;
 }
}
