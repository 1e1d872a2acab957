// Boot, the selection room, the quit dialog, and save and load, run from the start on typed input.
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// This helper gives a Play already in the single-player room, and the caller must dispose it.
	/// Passing dir reuses an earlier save folder.
	/// </summary>
	static Play Room(string dir = null)
	{
		Play p = new Play(dir: dir);
		p.Do("wait 2", "tap play", "wait 1", "tap single", "wait 2");
		return p;
	}

	[Fact]
	public void BootShowsTheMainPageForANewPlayer()
	{
		using Play p = new Play();
		string screen = p.Do("wait 2", "show");
		// A new player starts with four players and 500 money.
		Assert.Equal(4, data.playerAsset.sum);
		Assert.Equal(500, IAP.money);
		Assert.True(AdMobAndroid.bannerShown);
		Assert.Contains("tap: play store setting", screen);
		Assert.Equal(0, data.Game.menu.process);
	}

	[Fact]
	public void TheTurntableTurnsOnATapAndOnADrag()
	{
		using Play p = Room();
		Assert.Contains("text name: Ken", p.Screen());
		// A tap 60 units left of the turntable point turns it to the next player.
		p.Do("tap point1/qj(Clone) -60 0", "wait 2");
		string screen = p.Screen();
		Assert.Contains("text name: Mei", screen);
		Assert.Contains("text price: 300", screen);
		// Mei is still locked, and her locker has not turned. After a purchase it reads 180.
		Assert.Equal(0, data.Game.selection.PG[0].locker.localEulerAngles.y);
		// A drag of 100 units to the left over 0.3 seconds also turns one step, to player id 2.
		p.Do("drag point1/qj(Clone) -100 0 0.3", "wait 2");
		Assert.Contains("text name: Leo", p.Screen());
		Assert.Equal(2, data.player.id[0]);
	}

	[Fact]
	public void BuyingAPlayerTakesItsPriceAndTooLittleMoneyOpensTheStore()
	{
		using Play p = Room();
		// Buying Mei costs her price: 500 − 300 = 200.
		p.Do("tap point1/qj(Clone) -60 0", "wait 2", "tap action", "wait 2");
		Assert.False(data.playerAsset.list[1].locked);
		Assert.Equal(200, IAP.money);
		Assert.Equal(180, data.Game.selection.PG[0].locker.localEulerAngles.y);
		// The next player costs more than the 200 left, so the action opens the store instead and
		// nothing is bought.
		p.Do("tap point1/qj(Clone) -60 0", "wait 2", "tap action", "wait 2");
		Assert.True(data.playerAsset.list[2].locked);
		Assert.Equal(200, IAP.money);
		Assert.True(IAP.store);
		Assert.Contains("removeAds", p.Screen());
	}

	[Fact]
	public void UpgradingCostsTheUpgradePriceAndStopsAtTen()
	{
		using Play p = Room();
		p.Do("tap action", "wait 1");
		// The eleventh tap stops at level 10. It takes no money and, unlike a failed purchase,
		// does not open the store.
		for (int i = 0; i < 11; i++) p.Do("tap power", "wait 1");
		Assert.Equal(10, data.playerAsset.list[0].level.power);
		Assert.Equal(0, IAP.money);
		Assert.Equal(10, data.Game.selection.upgradeS.skillT[0].root.childCount);
		Assert.False(IAP.store);
	}

	[Fact]
	public void TheBackKeyOpensTheQuitDialogNoClosesItYesQuits()
	{
		using Play p = new Play();
		p.Do("wait 2", "key Escape", "wait 0.2");
		Assert.Contains("quitYes quitNo", p.Screen());
		p.Do("tap quitNo", "wait 1");
		Assert.DoesNotContain("quitNo", p.Screen());
		Assert.True(data.player.canTouch);
		// Quitting is only requested through Engine.QuitRequested; the test process keeps running.
		p.Do("key Escape", "wait 0.2", "tap quitYes");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ProgressAndSettingsAreThereAfterTheGameStartsAgain()
	{
		string dir;
		using (Play p = Room())
		{
			dir = p.Dir;
			// Buying Mei leaves 200. Then action opens her upgrades, and one stamina level leaves
			// 50, so that level cost 150.
			p.Do("tap point1/qj(Clone) -60 0", "wait 2", "tap action", "wait 2", "tap action", "wait 1", "tap stamina", "wait 2");
			// Quitting by the dialog is what writes the progress that the next Play reads from the
			// same folder.
			p.Do("key Escape", "wait 0.2", "tap quitYes");
		}
		using (Play p = new Play(dir: dir))
		{
			p.Do("wait 3", "tap setting", "wait 1", "tap sound", "tap camera", "wait 1");
			Assert.Equal(50, IAP.money);
			Assert.False(data.playerAsset.list[1].locked);
			Assert.Equal(1, data.playerAsset.list[1].level.stamina);
			Assert.Equal(1, data.player.id[0]);
			// The quit command ends this run, and the settings toggled above must be saved by it,
			// because the third run checks them.
			p.Do("quit");
		}
		using (Play p = new Play(dir: dir))
		{
			p.Do("wait 3");
			Assert.False(data.Game.sound);
			Assert.True(data.Game.cameraMode);
			p.Do("tap play", "wait 1", "tap single", "wait 2");
			// The selected player, id 1, was saved, so the room opens on Mei.
			Assert.Contains("text name: Mei", p.Screen());
		}
	}

	[Fact]
	public void ASaveFileFromAnotherDeviceOrWithoutThisDevicesIdIsNotTaken()
	{
		string dir = Directory.CreateTempSubdirectory("badminton").FullName + "/";
		// The header names a different device, so the whole file is ignored, even though it holds
		// this device's identifier on a later line.
		File.WriteAllText(dir + "GameData", "GameInfo|another-device\nmoney|99999\nunlock|True\n" + SystemInfo.deviceUniqueIdentifier + "\n");
		using (Play p = new Play(dir: dir))
		{
			p.Do("wait 3");
			Assert.Equal(500, IAP.money);
			Assert.False(IAP.unlock);
			// A save that is not taken is deleted.
			Assert.False(File.Exists(dir + "GameData"));
		}
		// A corrupt save: the boot goes on as for a new player.
		File.WriteAllText(dir + "GameData", "money|99999\nunlock|True\n");
		using (Play p = new Play(dir: dir))
		{
			p.Do("wait 3");
			Assert.Equal(500, IAP.money);
			Assert.False(IAP.unlock);
			Assert.True(AdMobAndroid.bannerShown);
		}
	}
}
