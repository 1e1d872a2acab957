// The roster from Resources, and progress saved by GameData read back.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test opens a Play with using, so it is disposed when the test returns.
/// </summary>
public class DataTests
{
	[Fact]
	public void TheRosterLoadsEachFieldOfEachPlayer()
	{
		using Play p = new Play();
		// Indexes 0 and 2 are Ken and Leo, as the name order checked on the next line confirms.
		playerSetting ken = data.playerAsset.list[0], leo = data.playerAsset.list[2];
		Assert.Equal(new[] { "Ken", "Mei", "Leo", "Yuki" }, System.Array.ConvertAll(data.playerAsset.list, s => s.name));
		Assert.False(ken.locked);
		Assert.True(ken.male);
		Assert.True(leo.locked);
		Assert.False(data.playerAsset.list[1].male);
		Assert.Equal(600, leo.price);
		Assert.Equal(300, leo.priceUp);
		Assert.Equal(4f, leo.skill.min.speed, 3);
		Assert.Equal(7f, leo.skill.max.speed, 3);
		Assert.Equal(new[] { 50f, 100f, 50f, 90f }, new[] { leo.skill.min.power, leo.skill.max.power, leo.skill.min.stamina, leo.skill.max.stamina });
		Assert.Equal(new[] { 1.9f, 3.1f, 0.6f, 0.2f, 0.3f }, new[] { leo.skill.height, leo.skill.canGetHeight, leo.skill.standAt, leo.skill.smashing, leo.skill.missBall });
		Assert.Equal(new Vector3(0.7f, 0.6f, 0.1f), leo.skill.dropArea);
		Assert.Equal(0, ken.level.speed + ken.level.power + ken.level.stamina);
		Assert.Equal("face01", ken.mod[0].name);
		Assert.Equal("body01", ken.mat[3].name);
		// angleTop is expected to sit exactly 28 above angleMax.
		Assert.Equal(data.playerAsset.angleMax + 28, data.playerAsset.angleTop);
	}

	[Fact]
	public void TheRosterTheEditorSavedIsTakenAndABadOneGivesWayToTheShippedOne()
	{
		using Play p = new Play();
		string shipped = ((TextAsset)Resources.Load("Players/PlayerSkill", typeof(TextAsset))).text;
		// The shipped roster is written to the editor's save path with only Ken renamed, so a
		// loaded name of "Kenny" shows that the saved file is read.
		FileUtilities.WriteFile(data.Game.playerSkillPath, shipped.Replace("\"Ken\"", "\"Kenny\""), IAP.coding);
		Assert.Equal("Kenny", new playerAsset("Players/PlayerSkill").list[0].name);
		// A file of just "x" cannot be read as a roster, so playerAsset falls back to the shipped
		// one and the file no longer exists afterwards.
		File.WriteAllText(data.Game.playerSkillPath, "x");
		Assert.Equal("Ken", new playerAsset("Players/PlayerSkill").list[0].name);
		Assert.False(File.Exists(data.Game.playerSkillPath));
	}

	[Fact]
	public void ProgressSavedByGameDataReadsBackTheSame()
	{
		using Play p = new Play();
		p.Do("wait 2");
		IAP.money = 1234;
		IAP.score = 77;
		IAP.win = 3;
		IAP.lose = 2;
		IAP.purchaseIDs.Add("removeAds");
		IAP.baseKit = true;
		data.badminton.CST = 4;
		data.Game.Shared = true;
		data.playerAsset.list[3].locked = false;
		data.playerAsset.list[3].level.speed = 7;
		// save is expected to return 1 here.
		Assert.Equal(1, GameData.save());
		// The raw save file must not hold "money|1234" as plain text; ToolBox.read with IAP.sysId
		// gives the readable text back.
		Assert.DoesNotContain("money|1234", File.ReadAllText(data.Game.savePath));
		string saved = ToolBox.read(data.Game.savePath, IAP.sysId);
		// Every value changed above is reset here, so the checks below pass only if readPlayerData
		// restores each one from the saved text.
		IAP.reset();
		data.badminton.CST = 0;
		data.Game.Shared = false;
		data.playerAsset.list[3].locked = true;
		data.playerAsset.list[3].level.speed = 0;
		GameData.readPlayerData(saved);
		Assert.Equal((1234, 77L, 3L, 2L, true, 4, true), (IAP.money, IAP.score, IAP.win, IAP.lose, IAP.baseKit, data.badminton.CST, data.Game.Shared));
		Assert.Equal(new[] { "removeAds" }, IAP.purchaseIDs);
		Assert.False(data.playerAsset.list[3].locked);
		Assert.Equal(7, data.playerAsset.list[3].level.speed);
	}
}
