/*
 * Builds stages and random scenes, starts saving through a coroutine and plays sounds. One second
 * after start it registers with IAP and copies shared references from data.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class manager : MonoBehaviour
{
    public GameObject[] scenes;

    public GameObject[] stages;

    /// <summary>
    /// Index of the stage now built; starts at 888, so the first makeStage call with a different id
    /// builds one.
    /// </summary>
    private int nowSID = 888;

    public Transform newScene;

    public playerAsset playerAsset;

    public player player;

    public badmintonINI badminton;

    public AudioClip[] AC;

    public virtual void SaveData()
    {
        data.Game.sys.StartCoroutine_Auto(data.Game.sys.save());
    }

    public virtual void makeStage(int id)
    {
        // Rebuilds only on a new id, destroying the old stage first and renaming the copy to drop
        // Unity's "(Clone)" suffix.
        if (nowSID != id)
        {
            nowSID = id;
            UnityEngine.Object.Destroy(data.player.stage);
            data.player.stage = (GameObject)UnityEngine.Object.Instantiate(stages[id]);
            data.player.stage.name = stages[id].name;
        }
        // The stage needs a child named cam; the camera copies its pose on every call.
        Transform camPoint = data.player.stage.transform.Find("cam");
        data.player.camera.transform.position = camPoint.position;
        data.player.camera.transform.rotation = camPoint.rotation;
    }

    public virtual Transform makeScene(Transform trans)
    {
        // Int Range excludes the maximum, so the index runs 0 to Length-1.
        newScene = ((GameObject)UnityEngine.Object.Instantiate(scenes[UnityEngine.Random.Range(0, scenes.Length)])).transform;
        newScene.parent = trans;
        newScene.localPosition = newScene.localEulerAngles = Vector3.zero;
        return newScene;
    }

    public virtual IEnumerator Start()
    {
        yield return new WaitForSeconds(1F);
        IAP.manager = this.gameObject;
        this.player = data.player;
        this.playerAsset = data.playerAsset;
        badminton = data.badminton;
    }

    public virtual float sound(int id)
    {
        return sound(id, Vector3.zero);
    }

    public virtual float sound(int id, Vector3 pos)
    {
        float length;
        if (data.Game.sound)
        {
            // Returns the clip length in seconds, or 0 when sound is off and nothing plays.
            AudioSource.PlayClipAtPoint(AC[id], pos);
            length = AC[id].length;
        }
        else
            length = 0;
        return length;
    }
}
