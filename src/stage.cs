/*
 * Plain serializable data for a stage selector: two-slot ID, player and point arrays, round and
 * keep indices, a slip flag, scene references, and current, kept and target angles.
 */
using UnityEngine;

[System.Serializable]
public class stage
{
	public int[]				ID							=new int[2]				;
	/// <summary>
	/// The keep fields start at -1 while idRound starts at 0.
	/// </summary>
	public int					keepID						=-1						;
	public int					idRound						=				0		;
	public int					keepIdRound					=-1						;
	public bool					canSlip						=		true			;
	public float				resetTime						;
	public Transform			root						;
	public TextMesh				nameText					;
	public Transform[]			arrow						;
	public Transform			locker						;
	public Transform			qi							;
	public Transform[]			player						=new Transform[2]		;
	public Transform[]			point						=new Transform[2]		;
	public Transform			iconRoot					;
	public Transform[]			icons						;
	public float				angleNow						;
	public float				angleKeep						;
	public float				angleGoto						;
}
