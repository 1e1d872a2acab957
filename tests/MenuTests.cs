// The menus: modes to their rooms, the store and its purchases, share, and the pages' process rule.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests share static game state such as data.Game, IAP and Billing, and each test builds a
/// fresh Play; the Play file turns off parallel test runs so they never overlap.
/// </summary>
public class MenuTests
{
	[Fact]
	public void EachModeButtonReachesItsRoomWithItsMode()
	{
		using Play p = new Play();
		p.Do("wait 2");
		foreach ((string path, int mode) in new[] { ("play single", state.single), ("play challenge", state.challenge),
			("play network wifi", state.wifi), ("play network local", state.local), ("play network bluetooth", state.bluetooth) })
		{
			// Each word of the path is tapped in turn. For example, "play network wifi" taps play,
			// then network, then wifi, with 0.6 seconds between taps so each page can open.
			foreach (string button in path.Split(' ')) p.Do("tap " + button, "wait 0.6");
			p.Do("wait 1");
			Assert.Equal(mode, data.Game.mode);
			// The last word of the path is the chosen name, so "play network wifi" expects
			// chooseName "wifi".
			Assert.Equal(path.Substring(path.LastIndexOf(' ') + 1), data.Game.menu.chooseName);
			Assert.Equal(state.chooseRoom, data.Game.menu.process);
			Assert.Equal("room", data.player.stage.name);
			// Back must return to the main page (process 0), because the next pass of the loop
			// starts its taps from there.
			p.Do("tap back", "wait 1");
			Assert.Equal(0, data.Game.menu.process);
			Assert.Contains("tap: play store setting", p.Screen());
		}
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndOnlyAPaidAnswerBuys()
	{
		using Play p = new Play();
		// No payNext has been called yet, so both purchases come back unpaid. Money stays at the
		// starting 500 and no ID is recorded.
		p.Do("wait 2", "tap store", "wait 1", "tap removeAds", "tap money1000", "wait 1");
		Assert.True(IAP.store);
		Assert.Empty(IAP.purchaseIDs);
		Assert.False(IAP.baseKit);
		Assert.Equal(500, IAP.money);
		Assert.Contains("text info: Not paid.", p.Screen());
		// Each payNext marks only the next purchase as paid, so it must come right before each tap
		// that should buy.
		Billing.payNext();
		p.Do("tap removeAds", "wait 1");
		Billing.payNext();
		p.Do("tap money1000", "wait 1");
		Billing.payNext();
		p.Do("tap unlockAll", "wait 1");
		Assert.True(IAP.baseKit);
		Assert.False(AdMobAndroid.bannerExists);
		// The starting 500 plus the 1000 from money1000 gives 1500.
		Assert.Equal(1500, IAP.money);
		Assert.True(IAP.unlock);
		Assert.All(data.playerAsset.list, s => Assert.False(s.locked));
		// The IDs are recorded in the order the purchases were paid.
		Assert.Equal(new[] { "removeAds", "money1000", "unlockAll" }, IAP.purchaseIDs);
		Assert.Equal("removeAdsLock", GameObject.Find("removeAds").renderer.material.name);
		p.Do("tap back", "wait 1");
		Assert.False(IAP.store);
		Assert.Contains("tap: play store setting", p.Screen());
	}

	[Fact]
	public void ShareSendsTheMailOnceAndTheButtonGoes()
	{
		// The accounts are set before the Play starts, and are cleared in finally even when an
		// assert fails, so later tests don't send to them.
		Environment.SetEnvironmentVariable("BADMINTON_MAIL_ACCOUNTS", "ann@mail.example,bo@mail.example");
		try
		{
			using Play p = new Play();
			p.Do("wait 3");
			Assert.Contains("share", p.Screen());
			p.Do("tap share", "wait 2");
			Assert.Single(MailApp.sent);
			// The recipients are the variable's value exactly as given, comma-joined.
			Assert.Equal("ann@mail.example,bo@mail.example", MailApp.sent[0][0]);
			Assert.Contains(IAP.urlAPK ?? "", MailApp.sent[0][2]);
			Assert.True(data.Game.Shared);
			Assert.DoesNotContain("share", p.Screen());
			// The save is read back with IAP.sysId, and it must now hold the shared flag.
			Assert.Contains("shareGame|True", ToolBox.read(data.Game.savePath, IAP.sysId));
		}
		finally { Environment.SetEnvironmentVariable("BADMINTON_MAIL_ACCOUNTS", null); }
	}

	[Fact]
	public void APageWithProcessMinusOneKeepsTheProcessBeforeIt()
	{
		using Play p = new Play();
		// Three turns from the first player, then action on a player who is still locked, opens
		// the store over the room.
		p.Do("wait 2", "tap play", "wait 0.6", "tap single", "wait 2", "tap point1/qj(Clone) -60 0", "wait 2");
		p.Do("tap point1/qj(Clone) -60 0", "wait 2", "tap point1/qj(Clone) -60 0", "wait 2", "tap action", "wait 1");
		Assert.True(IAP.store);
		// The store page has process -1, so the room's chooseRoom process stays while the store is
		// open and after it closes.
		Assert.Equal(state.chooseRoom, data.Game.menu.process);
		p.Do("tap back", "wait 1");
		Assert.False(IAP.store);
		Assert.Equal(state.chooseRoom, data.Game.menu.process);
		Assert.Contains("tap: action play back", p.Screen());
	}
}
