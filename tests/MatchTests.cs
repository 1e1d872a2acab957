// The match from the start: a single match to its end, a return by a swipe, pause and resume, quitting, the challenge
// ladder; then the rules they rest on: scores and rounds, landings, the serve's side, stamina, the ladder's pairing.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
	static badmintonINI B => data.badminton;
	static balls Ball => data.Game.ball;

	// From the main page through the room's play; the first tap starts round 1.
	static Play Match(string mode)
	{
		Play p = new Play();
		p.Do("wait 2", "tap play", "wait 1", "tap " + mode, "wait 2", "tap play", "wait 2", "tap info", "wait 2");
		return p;
	}

	static void Until(Play p, Func<bool> done, float seconds, string step = "wait 0.1")
	{
		for (float end = Time.time + seconds; !done() && Time.time < end;) p.Do(step);
		Assert.True(done());
	}

	// Plays as a user to match over: a tap serves, a swipe on each ball that glows in reach on this side lifts a low
	// one and smashes a high one, a tap after a round goes on.
	static void PlayMatch(Play p)
	{
		Until(p, () =>
		{
			if (data.Game.over && !data.Game.finish) p.Do("wait 4", "tap info", "wait 2");
			else if (Ball.glow.active && Ball.transform.position.z < 0)
				p.Do(B.shootTimes == 0 ? "tap ball" : Ball.transform.position.y < 2 ? "drag ball 0 100 0.1" : "drag ball 0 -80 0.1");
			return data.Game.finish && data.Game.over;
		}, 900);
	}

	[Fact]
	public void ASingleMatchPlaysToMatchOverAndAWinPaysHalfTheOpponentsPrice()
	{
		using Play p = Match("single");
		Assert.Contains("text round: Round 1", p.Screen());
		PlayMatch(p);
		// Ken against Ken, whose price is 100.
		Assert.Equal(2, B.roundP);
		Assert.Contains("text round: Match Over!", p.Screen());
		p.Do("wait 2.5");
		Assert.Contains("text round: You got $50", p.Screen());
		p.Do("wait 2");
		string screen = p.Screen();
		Assert.Contains("1th. 11:", screen);
		Assert.Contains("You Win!", screen);
		Assert.Contains("text info: Tap to back...", screen);
		Assert.Equal(550, IAP.money);
		p.Do("tap info", "wait 2");
		Assert.Equal("room", data.player.stage.name);
		screen = p.Screen();
		Assert.Contains("text money: 550", screen);
		Assert.DoesNotContain("text info", screen);
	}

	[Fact]
	public void TheAutoServeCountsDownAndASwipeOnTheBallInReachReturnsIt()
	{
		using Play p = Match("single");
		p.Do("wait 4.2");
		Assert.Contains("text round: Auto shoot less 2", p.Screen());
		p.Do("wait 1");
		Assert.Contains("text round: Auto shoot less 1", p.Screen());
		Assert.Equal(0, B.shootTimes);
		Until(p, () => B.shootTimes == 2 && Ball.glow.active && Ball.transform.position.z < 0, 8);
		p.Do("drag ball 0 100 0.1");
		Assert.Equal(3, B.shootTimes);
		Assert.False(B.myTurns);
		Assert.True(Ball.rigidbody.velocity.z > 3);
	}

	[Fact]
	public void PausingFreezesTheBallInFlightAndResumeSendsItOnWithItsVelocity()
	{
		using Play p = Match("single");
		p.Do("tap ball", "wait 0.2");
		Vector3 v = Ball.rigidbody.velocity, at = Ball.transform.position;
		p.Do("pause", "wait 2");
		Assert.Contains("tap: resume quit", p.Screen());
		Assert.Equal(at, Ball.transform.position);
		p.Do("tap resume");
		Until(p, () => !Ball.rigidbody.isKinematic, 3, "wait 0.02");
		Assert.Equal(v, Ball.rigidbody.velocity);
		Assert.False(data.Game.pause);
		Assert.DoesNotContain("resume", p.Screen());
	}

	[Fact]
	public void QuitOnThePausePageOfAChallengeMatchGoesBackToTheRoom()
	{
		using Play p = Match("challenge");
		p.Do("pause", "wait 1");
		Assert.Contains("text vs: 8/16", p.Screen());
		Assert.Contains("tap: resume quit", p.Screen());
		p.Do("tap quit", "wait 2");
		Assert.Equal("room", data.player.stage.name);
		Assert.Equal(state.chooseRoom, data.Game.menu.process);
		string screen = p.Screen();
		Assert.Contains("tap: action play back", screen);
		Assert.DoesNotContain("scoreP", screen);
	}

	[Fact]
	public void TheLadderLeadsFromOpponentToOpponentAndItsLastWinPaysTheBonus()
	{
		using Play p = Match("challenge");
		string[] names = File.ReadAllText(Engine.ResourcesFolder + "/Name/Boy.txt").Split('\n')
			.Concat(File.ReadAllText(Engine.ResourcesFolder + "/Name/Girl.txt").Split('\n')).Select(n => n.Trim()).ToArray();
		Assert.Equal(16, data.player.challenge.Length);
		Assert.All(data.player.challenge, ps => Assert.True(ps.me || names.Contains(ps.name)));
		Assert.Contains("text vs: 8/16", p.Screen());
		Color dark = new Color(0, 0.4117647f, 0.31764707f, 1);
		for (int left = 8; left > 1; left /= 2)
		{
			playerState beaten = data.player.agent[1];
			PlayMatch(p);
			p.Do("wait 4");
			Assert.False(beaten.live);
			Assert.Contains("text info: Tap to continue...", p.Screen());
			p.Do("tap info", "wait 3");
			Assert.NotSame(beaten, data.player.agent[1]);
			Assert.Equal(left, data.player.livePlayers.Length);
			Assert.Contains("text vs: " + left / 2 + "/" + left, p.Screen());
			Assert.Equal(16 - left, data.player.challenge.Count(ps => ps.icon.material.color == dark));
			p.Do("tap info", "wait 2");
		}
		PlayMatch(p);
		p.Do("wait 2.5");
		// The bonus: six times Ken's upgrade price, 50.
		Assert.Contains("text round: You got $300", p.Screen());
		p.Do("wait 2");
		Assert.Equal(800, IAP.money);
		Assert.Equal(1, B.CST);
		Assert.Contains("text info: Tap to back...", p.Screen());
		p.Do("tap info", "wait 2");
		Assert.Equal("room", data.player.stage.name);
	}

	[Fact]
	public void ARoundEndsAtElevenTwoAheadOrAtTwentyAndTheMatchAtTwoRoundsAheadOrThreePlayed()
	{
		using Play p = Match("single");
		foreach ((int a, int b, bool end) in new[] { (0, 0, false), (10, 9, false), (11, 9, true), (11, 10, false), (10, 11, false),
			(9, 11, true), (12, 10, true), (19, 18, false), (20, 19, true), (19, 20, true) })
		{
			B.scoreP = a;
			B.scoreN = b;
			Assert.True(end == data.Game.logic.compare_score(), a + "-" + b);
		}
		foreach ((int a, int b, bool end) in new[] { (1, 0, false), (1, 1, false), (2, 0, true), (0, 2, true), (2, 1, true), (1, 2, true) })
		{
			B.roundP = a;
			B.roundN = b;
			Assert.True(end == data.Game.logic.compare_round(), a + "-" + b);
		}
	}

	// The ball comes down at x, z after a serve by the player (1) or the AI (-1), with that many shots: who scores.
	static int Land(int server, int shots, bool playersTurn, float x, float z)
	{
		B.whoGetScore = server;
		B.shootTimes = shots;
		B.myTurns = playersTurn;
		B.ballResetPos = new Vector3(server * 1.5f, 1, -server * 2);
		B.scoreP = B.scoreN = 0;
		Ball.rigidbody.isKinematic = false;
		Ball.transform.position = new Vector3(x, 0.08f, z);
		Ball.dropGround(Ball.transform.position);
		return B.whoGetScore;
	}

	[Fact]
	public void ALandingScoresByItsGroundAndAServeMustGoCrossCourtPastTheFrontArea()
	{
		using Play p = Match("single");
		Assert.Equal(1, Land(1, 1, false, -1.5f, 4));
		Assert.Equal(-1, Land(1, 1, false, 1.5f, 4));
		Assert.Equal(-1, Land(1, 1, false, -1.5f, 1));
		Assert.Equal(-1, Land(1, 1, false, -1.5f, -4));
		Assert.Equal(-1, Land(-1, 1, true, 1.5f, -4));
		Assert.Equal(1, Land(-1, 1, true, -1.5f, -4));
		Assert.Equal(1, Land(-1, 1, true, 1.5f, 4));
		Assert.Equal(1, Land(1, 5, false, 0.5f, 1));
		Assert.Equal(-1, Land(1, 5, true, 0.5f, -1));
		Assert.Equal(-1, Land(1, 5, false, 4, 3));
		Assert.Equal(1, Land(-1, 5, true, -4, -3));
		// Out behind the AI while it runs for the ball, its reach around it.
		data.player.agent[1].model.position = new Vector3(0, 0, 7);
		data.player.agent[1].model.collider.enabled = true;
		Assert.Equal(-1, Land(1, 5, false, 0, 8));
	}

	[Fact]
	public void TheServeIsFromTheRightOnAnEvenScoreAndTheRoundsTakeTurnsToServeFirst()
	{
		using Play p = Match("single");
		foreach ((int who, int score, int x) in new[] { (1, 0, 1), (1, 3, -1), (1, 4, 1), (-1, 0, -1), (-1, 7, 1) })
		{
			B.whoGetScore = who;
			B.scoreP = B.scoreN = score;
			Ball._reset();
			Assert.Equal(x, System.Math.Sign(B.ballResetPos.x));
			Assert.Equal(-who, System.Math.Sign(B.ballResetPos.z));
			Assert.Equal(who > 0, B.myTurns);
		}
		for (int round = 0; round < 3; round++)
		{
			B.roundP = round;
			Ball._round_reset();
			Assert.Equal(round % 2 == 0, B.myTurns);
		}
	}

	// The player's tap serve from the right at that stamina: the ball's speed, and the stamina left.
	static (float, float) Serve(Play p, float stamina)
	{
		skill s = data.player.agent[0].setting.skill;
		Ball.rigidbody.isKinematic = true;
		Ball.transform.position = new Vector3(1.5f, 1, -2);
		B.shootTimes = 0;
		B.inArea = true;
		s.staminaP = stamina;
		data.Game.logic._key_Down(Vector2.zero);
		data.Game.logic.shoot_ball(Vector2.zero);
		p.Do("wait 0.02");
		return (Ball.rigidbody.velocity.magnitude, s.staminaP);
	}

	// The AI's net shot from a low ball near the net at that stamina, after that many shots: the ball's velocity and
	// the stamina left.
	static (Vector3, float) NetShot(Play p, float stamina, int shots)
	{
		skill s = data.player.agent[1].setting.skill;
		data.Game.pause = true;
		Ball.rigidbody.isKinematic = true;
		Ball.rigidbody.velocity = Vector3.zero;
		Ball.transform.position = new Vector3(0, 0.5f, 1);
		B.myTurns = B.touchGround = false;
		B.shootTimes = shots;
		s.staminaN = stamina;
		data.Game.AI.StartCoroutine(data.Game.AI.shootBall());
		p.Do("wait 0.02", "wait 0.02");
		return (Ball.rigidbody.velocity, s.staminaN);
	}

	[Fact]
	public void ShotsLoseUpToAFifthOfTheirSpeedBelowHalfStaminaAndARoundGivesBackHalfTheLoss()
	{
		using Play p = Match("single");
		skill me = data.player.agent[0].setting.skill, ai = data.player.agent[1].setting.skill;
		float full = me.now.stamina, cost = 0.512f;
		(float speed, float left) = Serve(p, full);
		Assert.Equal(full - cost, left, 3);
		Assert.Equal(speed, Serve(p, full / 2 + cost).Item1, 3);
		Assert.Equal(speed * 0.9f, Serve(p, full / 4 + cost).Item1, 3);
		Assert.Equal(speed * 0.8f, Serve(p, cost).Item1, 2);

		(Vector3 shot, float aiLeft) = NetShot(p, ai.min.stamina, 3);
		float aiCost = Mathf.Pow(Mathf.Min(1, 1.5f * shot.magnitude / 25), 3);
		Assert.Equal(ai.min.stamina - aiCost, aiLeft, 3);
		(Vector3 weak, float weakLeft) = NetShot(p, ai.min.stamina / 4 + aiCost, 3);
		Assert.Equal(shot.magnitude * 0.9f, weak.magnitude, 3);
		Assert.Equal(ai.min.stamina / 4, weakLeft, 3);
		// The AI's serve, after the rally count's top, is at full strength and costs nothing.
		Assert.Equal((shot, 0f), NetShot(p, 0, state.timesMax));
		Assert.Equal(1, B.shootTimes);

		me.staminaP = 20;
		ai.staminaN = 10;
		data.Game.active = false;
		data.Game.logic.StartCoroutine(data.Game.logic._game_Start());
		Assert.Equal((20 + full) / 2, me.staminaP);
		Assert.Equal((10 + ai.min.stamina) / 2, ai.staminaN);
	}

	[Fact]
	public void TheLadderPairsNeighboursAmongThoseLeftAndIsOverWhenOneIsLeft()
	{
		using Play p = Match("challenge");
		player pl = data.player;
		playerState[] all = pl.challenge;
		int me = pl.meID;
		Assert.True(all[me].me);
		Assert.Same(all[me ^ 1], pl.agent[1]);
		Assert.Equal(16, pl.livePlayers.Length);
		Assert.Equal(true, pl.challengeOver());
		// The lower of its pair wins the other matches: the next opponent is the winner of the neighbouring pair.
		for (int i = 0; i < 16; i += 2) all[i == (me & ~1) ? me ^ 1 : i].live = false;
		Assert.Same(all[((me / 2) ^ 1) * 2 + 1], pl.opponent());
		Assert.Equal(8, pl.livePlayers.Length);
		Assert.Equal(true, pl.challengeOver());
		// The first to serve in round 1 is the one of the lower number.
		B.roundP = B.roundN = 0;
		Ball._round_reset();
		Assert.Equal(pl.agent[0].ID < pl.agent[1].ID, B.myTurns);
		foreach (playerState ps in all) ps.live = ps.me;
		pl.opponent();
		Assert.Null(pl.livePlayers);
		Assert.Null(pl.challengeOver());
		foreach (playerState ps in all) ps.live = !ps.me;
		pl.opponent();
		Assert.Null(pl.livePlayers);
		pl.cleanChallenge();
		Assert.Null(pl.challengeOver());
	}
}
