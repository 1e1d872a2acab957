/*
 * Shows a match-up board whose icons form a bracket tree. Start collects the icons named player1
 * to playerN, clones their materials and hides the board. setState colours each challenge entry's
 * icon by side and by whether it is still live, writes the round text, then calls setLine. setLine
 * recolours the tree upward from the icons, one level per pass. Update pulses the icon that
 * OnEnable picked from whoGetScore.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Challenge : MonoBehaviour
{
	public TextMesh vsTM;
	public Material matPlayer, matNPC;
	private Color live = Color.white, liveP = new Color(1.0f, 0.6f, 0, 1), dark = new Color(0.0f, 0.4117647f, 0.31764707f, 1);
	int scaleID;

	public void Start()
	{
		data.Game.challenge = this;
		data.player.iconTrans = new Transform[data.player.playerSum];
		for(int i = 0; i < data.player.playerSum; i++)
		{
			data.player.iconTrans[i] = GameObject.Find("player" + (i + 1)).transform;
			// Each icon gets its own material copy, so recolouring one icon leaves the others'
			// shared material alone.
			data.player.iconTrans[i].renderer.material = (Material)Instantiate(data.player.iconTrans[i].renderer.material);
		}

		gameObject.SetActiveRecursively(false);
	}

	public virtual void setState()
	{
		if(data.player.challenge != null)
		{
			foreach(playerState ps in data.player.challenge)
			{
				ps.icon.material = (Material)Instantiate(ps.me ? matPlayer : matNPC);
				ps.icon.material.color = ps.live ? live : dark;
			}
			// With 8 live players this reads "4/8". The agent with the lower ID is named first.
			vsTM.text = data.player.livePlayers.Length/2 + "/" + data.player.livePlayers.Length + " " + (data.player.agent[0].ID >= data.player.agent[1].ID ? data.player._agentName(1) + " vs " + data.player._agentName(0) : data.player._agentName(0) + " vs " + data.player._agentName(1));

			setLine();
		}
	}

	public void OnEnable()
	{
		// A positive whoGetScore picks agent 0. Zero or negative picks agent 1.
		scaleID = data.badminton.whoGetScore > 0 ? 0 : 1;
	}

	public void Update()
	{
		if(data.player.agent[scaleID].icon) data.player.agent[scaleID].icon.transform.localScale = Vector3.one * (1 + 0.1f * Mathf.Sin(8 * Time.time));
	}

	public virtual void setLine()
	{
		if(data.player.challenge != null)
		{
			List<Transform> nodes = new List<Transform>(data.player.iconTrans);
			// An agent 0 ID that is greater than or equal to agent 1's gives -1, so the next
			// OnEnable pulses agent 1.
			data.badminton.whoGetScore = data.player.agent[0].ID >= data.player.agent[1].ID ? -1 : 1;
			data.player.agent[0].icon.material.color = data.player.agent[1].icon.material.color = liveP;

			List<Transform> parents;
			while(nodes.Count != 0)
			{
				parents = new List<Transform>();
				foreach(Transform rt in nodes)
				{
					// This object is skipped and never added as a parent, so the climb stops there
					// and the loop ends when a pass adds nothing.
					if(!rt.parent || !rt.renderer || rt == transform) continue;

					parents.Add(rt.parent);
					int children = rt.childCount;
					if(children == 1)
					{
						Material m = rt.GetChild(0).renderer.material;
						if(rt.GetChild(0).childCount == 0)
							rt.renderer.material.color = m.color == dark ? dark : m.color;
						else
						{
							Material m1 = rt.GetChild(0).GetChild(0).renderer.material;
							Material m2 = rt.GetChild(0).GetChild(1).renderer.material;
							// Two different grandchild colours light the node, orange if either is
							// orange. Equal colours make it dark.
							rt.renderer.material.color = m1.color != m2.color ? (m1.color == liveP || m2.color == liveP ? liveP : live) : dark;
						}
					}
					else if(children == 2)
					if(rt.renderer)
					{
						Material m1 = rt.GetChild(0).renderer.material;
						Material m2 = rt.GetChild(1).renderer.material;
						// The node is dark only when both children are dark. Otherwise it is
						// orange if either child is orange, else white.
						rt.renderer.material.color = m1.color == dark && m2.color == dark ? dark : (m1.color == liveP || m2.color == liveP ? liveP : live);
					}
				}	// foreach
				nodes = parents;
			}	//while
		}
	}
}
