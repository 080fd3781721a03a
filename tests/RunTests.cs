/*
 * Plays runs through the scene's own controls. Tests press buttons by name with Tap, steer with
 * Drag, move time on with Frames or Wait, and inspect GameManager, its dictionaries and its
 * labels. Free units and items are usually placed 0.4 to 0.5 from the group, so contact comes on
 * the next frame. UnitCenter and the camera follow the group, so movement is measured as an offset
 * from where the group started.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A run, from the example's scene: start, steering, field, pick-ups, merges, items.</summary>
public class RunTests : GameTest
{
	[Fact]
	public void StartingARunGivesOneUnitAndFillsTheField()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		Assert.Equal(new[] { 1 }, Field.Group(gm));
		Assert.Equal(1, GameManager.m_GameMode);
		Assert.Equal("0", gm.m_GamePointLabel.text);
		Assert.Equal("0", gm.m_GameItemLabel.text);
		Assert.StartsWith("1(100)", gm.m_TestLabel.text);
		Assert.Empty(gm.m_MonsterCon);
		// Before the run the camera's orthographic size is 6; 1.1 seconds after Start it has
		// widened to 10.
		Assert.Equal(6f, gm.m_MainCamera.orthographicSize);

		Assert.True(s.Tap("StartBtn"));
		Assert.True(GameManager.m_GameStart);
		Assert.False(gm.m_GameStartBtn.activeSelf);
		Assert.Contains(gm.m_MonsterCon.Keys, go => go.layer == FN.LAYER_UNIT_2);
		Assert.NotEmpty(gm.m_ItemCon);
		Vector3 c = GameManager.UnitCenter;
		// Everything spawned at the start lies more than 8 from the group centre.
		Assert.All(gm.m_MonsterCon.Values, p => Assert.True(Vector3.Distance(p.GetPos(), c) > 8f));

		s.Wait(1.1f);
		Assert.Equal(10f, gm.m_MainCamera.orthographicSize);
	}

	[Fact]
	public void DraggingTurnsTheGroupAndTheCameraFollows()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		Vector3 c0 = GameManager.UnitCenter;

		s.Drag(0f, 200f);
		s.Wait(1f);
		Assert.Equal(Mathf.PI / 2f, UIInputMove.m_CurrAngle, 2);
		Player me = Field.First(gm);
		Assert.Equal(90f, me.transform.eulerAngles.z, 0);
		Vector3 moved = GameManager.UnitCenter - c0;
		// After one second heading up, the group has climbed more than 5 and more than twice its
		// sideways drift, and the camera stays within 1 of its centre.
		Assert.True(moved.y > 5f && moved.y > 2f * moved.x, moved.ToString());
		Assert.True(Vector3.Distance(me.GetPos(), GameManager.UnitCenter) < 0.01f);
		Assert.True(Vector3.Distance(gm.m_TransCam.localPosition, GameManager.UnitCenter - Vector3.forward) < 1f);
		Assert.False(me.m_SpineAnimation.skeleton.flipY);

		// A leftward heading puts the rotation near 180° and flips the skeleton on y; the upward
		// heading did not.
		s.Drag(-300f, 0f);
		s.Wait(0.5f);
		Assert.True(me.transform.eulerAngles.z > 150f && me.transform.eulerAngles.z < 210f);
		Assert.True(me.m_SpineAnimation.skeleton.flipY);
	}

	[Fact]
	public void TheFieldSpawnsByTierAndCullsWhatIsLeftBehind()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		s.Drag(200f, 0f);
		// The item is placed 60 behind the group, which is heading right; within 3 seconds it is
		// removed from m_ItemCon and deactivated.
		ItemData behind = Field.Item(gm, 2, Field.Near(gm, -60f, 0f));
		float right0 = gm.m_MonsterCon.Values.Max(p => p.GetPos().x);

		s.Wait(3f);
		Assert.False(gm.m_ItemCon.ContainsKey(behind.gameObject));
		Assert.False(behind.gameObject.activeSelf);
		// At 0 points only kind 1 monsters appear, and new spawns keep moving ahead with the
		// group.
		Assert.True(Field.Count(gm, 1) > 0);
		Assert.Equal(0, Field.Count(gm, 3));
		Assert.True(gm.m_MonsterCon.Values.Max(p => p.GetPos().x) > right0 + 6f);

		// Raising the score to 2500 brings kinds 2 and 3 into the spawns.
		gm.m_GamePoint = 2500;
		s.Wait(3f);
		Assert.True(Field.Count(gm, 2) > 0);
		Assert.True(Field.Count(gm, 3) > 0);
	}

	[Fact]
	public void TouchingAFreeUnitJoinsItToTheGroup()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		// On contact the free unit changes layer, moves from m_MonsterCon to m_MobCon, scores 1,
		// gets a link effect and is saved as owned.
		Player free = Field.Free(gm, 5, Field.Near(gm, 0.5f, 0f));

		s.Frames(1);
		Assert.Equal(new[] { 1, 5 }, Field.Group(gm));
		Assert.True(free.m_MyUnit);
		Assert.Equal(FN.LAYER_UNIT_1, free.gameObject.layer);
		Assert.False(gm.m_MonsterCon.ContainsKey(free.gameObject));
		Assert.Equal(1, gm.m_GamePoint);
		Assert.Equal("1", gm.m_GamePointLabel.text);
		Assert.NotEmpty(free.GetComponentsInChildren<SfxUnitLink>());
		Assert.True(SaveDataManager.m_UnitData.IsMyUnit(5));
	}

	[Fact]
	public void ThreeOfATypeMergeIntoTheNextAndMergesChain()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// The two type 1 units join the starting one, and three of a type merge into one type 2
		// within 0.5 s; a merge does not count as a kill.
		foreach (int type in new[] { 1, 1 })
		{
			Field.Free(gm, type, Field.Near(gm, 0.5f, 0f));
			s.Frames(1);
		}
		s.Wait(0.5f);
		Assert.Equal(new[] { 2 }, Field.Group(gm));
		Assert.True(Field.Shown("UnitUpgrade"));
		Assert.True(Field.Shown("soundUnitupgrade"));
		Assert.True(SaveDataManager.m_UnitData.IsMyUnit(2));
		Assert.Equal(0, GameManager.KillUnit);

		foreach (int type in new[] { 2, 1, 1 })
		{
			Field.Free(gm, type, Field.Near(gm, 0.5f, 0f));
			s.Frames(1);
		}
		// After adding 2, 1 and 1, the group holds two of each type: the merged type 2 and the
		// added one, plus two type 1s.
		Assert.Equal(new[] { 1, 1, 2, 2 }, Field.Group(gm));
		// One more type 1 makes three 1s, which merge into a third type 2, and those three then
		// merge into a type 3.
		Field.Free(gm, 1, Field.Near(gm, 0.5f, 0f));
		s.Wait(1.5f);
		Assert.Equal(new[] { 3 }, Field.Group(gm));
	}

	[Fact]
	public void AMergeGathersOnlyThreeUnits()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		Vector3 p0 = Field.First(gm).GetPos();
		// Three type 1 units are near the start and a fourth is 20 below; the touch makes five,
		// more than one merge needs.
		Field.Mine(gm, 1, p0 + new Vector3(-0.6f, 0f, 0f));
		Field.Mine(gm, 1, p0 + new Vector3(0.6f, 0f, 0f));
		Player far = Field.Mine(gm, 1, p0 + new Vector3(0f, -20f, 0f));

		Field.Free(gm, 1, p0 + new Vector3(0f, 0.5f, 0f));
		s.Frames(3);
		Player merged = gm.m_MobCon.Values.Single(p => p.m_UnitType == 2);
		// The merged type 2 ends within 0.5 of the starting height, among the close units, and the
		// far unit ends inactive.
		Assert.True(Math.Abs(merged.GetPos().y - p0.y) < 0.5f, merged.GetPos().ToString());
		Assert.False(far.gameObject.activeSelf);

		// A reset while a merge still gathers ends that merge with the old run.
		s.Wait(0.3f);
		Field.Mine(gm, 1, p0 + new Vector3(-8f, 0f, 0f));
		Field.Mine(gm, 1, p0 + new Vector3(8f, 0f, 0f));
		Field.Free(gm, 1, merged.GetPos() + new Vector3(0f, 0.5f, 0f));
		s.Frames(2);
		// ModeBtn1 is pressed while units 8 apart are still gathering for a merge; 2.5 s later the
		// group is just {1}.
		s.Tap("ModeBtn1");
		s.Wait(2.5f);
		Assert.Equal(new[] { 1 }, Field.Group(gm));
	}

	[Fact]
	public void AnItemCountsAndPlaysItsPickup()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// Item type 3 is placed 0.4 away; one frame later the item count and label read 1 and the
		// pickup effect and sound are shown.
		ItemData item = Field.Item(gm, 3, Field.Near(gm, 0.4f, 0f));

		s.Frames(1);
		Assert.Equal(1, gm.m_GameItem);
		Assert.Equal("1", gm.m_GameItemLabel.text);
		Assert.False(item.gameObject.activeSelf);
		Assert.Empty(gm.m_ItemCon);
		Assert.True(Field.Shown("GetItem3"));
		Assert.True(Field.Shown("GetItemSound"));
	}

	[Fact]
	public void TheSummonTableFollowsTheEventsThatPass()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// The hour is taken at UTC plus nine; entry "3(20)" must appear exactly when that hour is
		// from 22 through 3.
		int hour = DateTime.UtcNow.AddHours(9).Hour;
		string table = gm.m_TestLabel.text;
		Assert.Contains("1(100)", table);
		Assert.Contains("2(30)", table);
		Assert.Contains("4(20)", table);
		Assert.Equal(hour >= 22 || hour <= 3, table.Contains("3(20)"));
		Assert.DoesNotContain("5(", table);
		Assert.DoesNotContain("6(", table);
		Assert.DoesNotContain("10(", table);

		s.Tap("StartBtn");
		s.Drag(0f, 100f);
		// The four items and two free units set off events; after 5 seconds entries 5 and 6 are in
		// the table but 9 is not.
		foreach (int type in new[] { 2, 1, 1, 1 })
		{
			Field.Item(gm, type, Field.Near(gm, 0.4f, 0f));
			s.Frames(1);
		}
		foreach (int type in new[] { 1, 1 })
		{
			Field.Free(gm, type, Field.Near(gm, 0.5f, 0f));
			s.Frames(1);
		}
		s.Wait(5f);
		table = gm.m_TestLabel.text;
		Assert.Contains("5(20)", table);
		Assert.Contains("6(20)", table);
		Assert.DoesNotContain("9(", table);

		// One more type 2 item takes entry 5 out of the table within 2.1 seconds.
		Field.Item(gm, 2, Field.Near(gm, 0.4f, 0f));
		s.Wait(2.1f);
		Assert.DoesNotContain("5(", gm.m_TestLabel.text);
	}

	[Fact]
	public void FreeUnitsSpawnInTheTierOfTheItemCount()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		s.Drag(200f, 0f);
		// With the item count set to 45, every free unit spawned in the next 2.1 s (m_Monster 0)
		// is of type 3 or 4.
		gm.m_GameItem = 45;
		var before = gm.m_MonsterCon.Keys.ToList();
		s.Wait(2.1f);
		var spawned = gm.m_MonsterCon.Where(kv => !before.Contains(kv.Key) && kv.Value.m_Monster == 0).Select(kv => kv.Value.m_UnitType).ToList();
		Assert.NotEmpty(spawned);
		Assert.All(spawned, t => Assert.InRange(t, 3, 4));
	}
}
