/*
 * Exercises combat in the started scene. Each test builds a scene with Start, places monsters,
 * free units or items beside the group through Field, then moves time on with Frames or Wait. It
 * then checks the Player objects, GameManager and static GameManager fields such as MONSTER_SPEED,
 * KillUnit and m_GameStart. Positions come from Field.Near, so every distance is an offset from
 * the first unit of the group. Each step depends on the frames before it, because the game keeps
 * its state between frames.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Monsters, deaths and the end of a run, eating and the boost, the surprised sound.</summary>
public class CombatTests : GameTest
{
	[Fact]
	public void TheFireMonsterBurnsOnlyWhileAUnitIsNear()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// A kind 1 monster is placed 3 right and 2 up of the group; one frame later its effect,
		// sound and "fire" animation are on.
		Player fire = Field.Monster(gm, 1, Field.Near(gm, 3f, 2f));

		s.Frames(1);
		Assert.True(fire.m_SpineSfx.activeSelf);
		Assert.True(fire.m_FireSound.activeSelf);
		Assert.Equal("fire", fire.m_SpineAnimation.state.GetCurrent(0).Animation.Name);
		Vector3 at = fire.GetPos();

		// After 1.5 seconds the burning has stopped and the monster has not moved, so kind 1 stays
		// where it is put. The group still holds its one unit.
		s.Wait(1.5f);
		Assert.False(fire.m_SpineSfx.activeSelf);
		Assert.False(fire.m_FireSound.activeSelf);
		Assert.Equal("Idle", fire.m_SpineAnimation.state.GetCurrent(0).Animation.Name);
		Assert.Equal(at, fire.GetPos());
		Assert.Single(gm.m_MobCon);
	}

	[Fact]
	public void MiddleAndBossMonstersChaseThenWander()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		Player me = Field.First(gm);
		// The middle monster sits 2.5 above and 3 right of the group. The boss sits 3.5 above a
		// free unit at (-6, -6), so each monster has its own nearest prey.
		Player middle = Field.Monster(gm, 2, Field.Near(gm, 3f, 2.5f));
		Player free = Field.Free(gm, 4, Field.Near(gm, -6f, -6f));
		Player boss = Field.Monster(gm, 3, free.GetPos() + new Vector3(0f, 3.5f, 0f));

		s.Frames(1);
		Assert.Same(me, middle.m_TargetMob);
		Assert.Equal("eat", middle.m_SpineAnimation.state.GetCurrent(0).Animation.Name);
		// While chasing, the middle monster runs at 1.6 times the base speed, which is 4 while
		// MONSTER_SPEED is still 2.5.
		Assert.Equal(GameManager.MONSTER_SPEED * 1.6f, middle.m_Speed);
		Assert.Same(free, boss.m_TargetMob);
		Assert.Equal("eating", boss.m_SpineAnimation.state.GetCurrent(0).Animation.Name);

		// The group runs off to the right; the middle monster loses it and wanders.
		s.Wait(1.5f);
		// With its target gone, the middle monster falls back to MONSTER_SPEED and the "Idle"
		// animation.
		Assert.Null(middle.m_TargetMob);
		Assert.Equal(GameManager.MONSTER_SPEED, middle.m_Speed);
		Assert.Equal("Idle", middle.m_SpineAnimation.state.GetCurrent(0).Animation.Name);
	}

	[Fact]
	public void AWallTurnsAMonsterAQuarterTurnEitherWay()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// m_CurrAngle is private, so its value is read through reflection before and after the
		// frame in which the monsters touch.
		FieldInfo angle = typeof(Player).GetField("m_CurrAngle", BindingFlags.Instance | BindingFlags.NonPublic);
		bool left = false, right = false;
		for (int i = 0; i < 20; i++)
		{
			// i % 3 cycles the y offset through -8, -12 and -16, so consecutive pairs are not
			// placed on the same spot.
			Vector3 at = Field.Near(gm, 2f, -8f - 4f * (i % 3));
			Field.Monster(gm, 1, at);
			// The middle monster is placed one unit right of a kind 1 monster, so the two are in
			// contact on the next frame.
			Player middle = Field.Monster(gm, 2, at + new Vector3(1f, 0f, 0f));
			float before = (float)angle.GetValue(middle);
			s.Frames(1);
			float turn = (float)angle.GetValue(middle) - before;
			// Atan2(sin, cos) wraps the raw difference into (-π, π], so a jump of 3π/2 reads as
			// -π/2 and only the direction of the quarter turn is left.
			turn = Mathf.Atan2(Mathf.Sin(turn), Mathf.Cos(turn));
			Assert.Equal(Mathf.PI / 2f, Mathf.Abs(turn), 3);
			left |= turn > 0f;
			right |= turn < 0f;
			// InitGame is called before the next pair is placed, so the pair from the last
			// iteration has no part in the next one.
			gm.InitGame();
		}
		// Random is seeded with 7 in GameTest, so over 20 pairs both a left and a right turn must
		// occur at least once.
		Assert.True(left && right);
	}

	[Fact]
	public void TheLastDeathEndsTheRun()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		// A type 5 free unit joins and a type 2 item is collected, so the run has a score before
		// it ends.
		Field.Free(gm, 5, Field.Near(gm, 0.5f, 0f));
		s.Frames(1);
		Field.Item(gm, 2, Field.Near(gm, -0.4f, 0f));
		s.Frames(1);
		Assert.Equal(new[] { 1, 5 }, Field.Group(gm));
		// While the run is on, CheckSaveGame reports false.
		Assert.True(gm.CheckSaveGame() == false);

		// A boss placed on UnitCenter removes the whole group in one frame, which ends the run at
		// once and hides the pause button.
		Field.Monster(gm, 3, GameManager.UnitCenter);
		s.Frames(1);
		Assert.Empty(gm.m_MobCon);
		Assert.False(GameManager.m_GameStart);
		Assert.True(Field.Shown("Hit"));
		Assert.True(Field.Shown("RemoveUnitSound") || Field.Shown("EatBigDragonSound"));
		Assert.True(gm.m_HitSprite.alpha > 0.5f);
		Assert.False(gm.m_GamePauseBtn.activeSelf);

		// The end screen, the restart button and the new-unit panel appear only after the 0.3
		// second wait, when the hit flash has faded to zero.
		s.Wait(0.3f);
		Assert.True(gm.m_CapturUI.activeSelf);
		Assert.True(gm.m_GameReStartBtn.activeSelf);
		Assert.Equal(0f, gm.m_HitSprite.alpha);
		Assert.True(s.m_NewUnitPanel.activeSelf);
		Assert.Contains("Yellow Dragon : Shines, and hums", s.m_NewUnitPanel.GetComponent<UILabel>().text);
		// The single point from the joined unit becomes both the gold and the best score.
		Assert.Equal(1, SaveDataManager.m_UnitData.m_Gold);
		Assert.Equal(1, SaveDataManager.m_UnitData.m_BestScore);
		Assert.Equal("Data,1,1,1,5", FN.GetString("SaveData"));
		Assert.False(gm.CheckSaveGame());

		// The next start finds what was saved.
		s = Start();
		Assert.Equal(1, SaveDataManager.m_UnitData.m_Gold);
		Assert.True(SaveDataManager.m_UnitData.IsMyUnit(5));

		// Restart begins a fresh run with only type 1, even though type 5 is now owned.
		s.Tap("ReStartBtn");
		Assert.Equal(new[] { 1 }, Field.Group(s.m_Game));
	}

	[Fact]
	public void AKillSpeedsUpTheMonsters()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// MONSTER_SPEED is static, so its start value is asserted before anything is killed.
		Assert.Equal(2.5f, GameManager.MONSTER_SPEED);
		Vector3 at = Field.Near(gm, 0f, -8f);
		Player free = Field.Free(gm, 2, at);
		Field.Monster(gm, 1, at + new Vector3(0.5f, 0f, 0f));

		s.Frames(1);
		Assert.False(free.gameObject.activeSelf);
		Assert.Equal(1, GameManager.KillUnit);
		// One kill raises the speed from 2.5 to 2.55.
		Assert.Equal(2.55f, GameManager.MONSTER_SPEED, 4);
	}

	[Fact]
	public void EatModesScoreEatsAndFiveEatsBoost()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// In mode 2, touching a free unit eats it: the type 3 unit gives 30 points, disappears,
		// and the group stays {1}.
		Assert.True(s.Tap("ModeBtn2"));
		Assert.Equal(2, GameManager.m_GameMode);
		Player me = Field.First(gm);
		Player free = Field.Free(gm, 3, Field.Near(gm, 0.5f, 0f));
		s.Frames(1);
		Assert.Equal(30, gm.m_GamePoint);
		Assert.False(free.gameObject.activeSelf);
		Assert.Equal(new[] { 1 }, Field.Group(gm));
		Assert.Equal("eating", me.m_SpineAnimation.state.GetCurrent(0).Animation.Name);

		// Mode 3 comes from the unit table; here the run is switched to it.
		GameManager.m_GameMode = 3;
		s.Tap("StartBtn");
		s.Drag(0f, 100f);
		// The drag sets a heading and m_MoveSpeed 0 then holds the group still, so each unit
		// placed 0.5 to the right is touched on the next frame.
		GameManager.m_MoveSpeed = 0f;
		for (int i = 0; i < 5; i++)
		{
			// Boost is checked before each placement, so it is still off after the first four
			// eats.
			Assert.False(me.m_BoostMode);
			Field.Free(gm, 1, Field.Near(gm, 0.5f, 0f));
			s.Frames(1);
		}
		Assert.Equal(80, gm.m_GamePoint);
		Assert.True(me.m_BoostMode);
		// In boost the unit is scaled to 2.8.
		Assert.Equal(2.8f, me.transform.localScale.x);
		Assert.True(gm.m_BostModeBar.gameObject.activeSelf);
		Assert.True(gm.m_BostBGM.activeSelf);
		Assert.False(gm.m_GameBGM.activeSelf);

		// In boost even a boss is eaten, for 100 points (80 to 180); a "+100" label appears and
		// the group keeps its one unit.
		Player boss = Field.Monster(gm, 3, Field.Near(gm, 0.5f, 0f));
		s.Frames(1);
		Assert.False(boss.gameObject.activeSelf);
		Assert.Equal(180, gm.m_GamePoint);
		Assert.Single(gm.m_MobCon);
		GameObject label = GameObject.Find("PointItem(Clone)");
		Assert.Equal("+100", label.GetComponent<UILabel>().text);

		s.Wait(5f);
		// The bar is at about half after 5 seconds, and boost has ended 10.1 seconds in, with the
		// scale and music back to normal.
		Assert.Equal(0.5f, gm.m_BostModeBar.value, 1);
		s.Wait(5.1f);
		Assert.False(me.m_BoostMode);
		Assert.Equal(1f, me.transform.localScale.x);
		Assert.False(gm.m_BostModeBar.gameObject.activeSelf);
		Assert.True(gm.m_GameBGM.activeSelf);
		Assert.False(gm.m_BostBGM.activeSelf);
	}

	[Fact]
	public void TheSurprisedSoundPlaysWhileTargetedThenFades()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		// The group must be moving to the right for the "Runing" animation to show while a monster
		// targets it.
		s.Drag(200f, 0f);
		Player me = Field.First(gm);
		Player middle = Field.Monster(gm, 2, Field.Near(gm, 3f, 2.5f));

		s.Frames(1);
		// While the middle monster targets the group, the surprised sound plays at full volume.
		Assert.True(gm.m_BeSurprisedSound.isPlaying);
		Assert.Equal(1f, gm.m_BeSurprisedSound.volume);
		Assert.Equal("Runing", me.m_SpineAnimation.state.GetCurrent(0).Animation.Name);

		// Moving the monster 8 to the left of the group ends the chase, and the animation goes
		// back to "Idle".
		middle.transform.localPosition = Field.Near(gm, -8f, 0f);
		s.Frames(1);
		Assert.Null(middle.m_TargetMob);
		Assert.Equal("Idle", me.m_SpineAnimation.state.GetCurrent(0).Animation.Name);
		// The sound fades over about a second: partway down at 0.5 s, then stopped at volume 0 by
		// 1.1 s.
		s.Wait(0.5f);
		Assert.True(gm.m_BeSurprisedSound.isPlaying);
		Assert.InRange(gm.m_BeSurprisedSound.volume, 0.3f, 0.7f);
		s.Wait(0.6f);
		Assert.False(gm.m_BeSurprisedSound.isPlaying);
		Assert.Equal(0f, gm.m_BeSurprisedSound.volume);
	}
}
