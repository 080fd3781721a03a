/*
 * Four xUnit tests drive the game through the Scene helper's Start, Tap, Drag, Wait, Frames and
 * Command calls, then check GameManager fields and static Time, ad and share state. Each test gets
 * a new scene from Start(). The save test calls Start() a second time to act as the next launch
 * and compare what comes back. The tests cover slowdown and pause, saving on application pause,
 * one revive per run, and the capture camera with its share flow.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Slow motion and pause, saving and resuming a run, revive, screenshots and sharing.</summary>
public class SessionTests : GameTest
{
	[Fact]
	public void LiftingTheFingerSlowsThenPausesAndATapResumes()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		// A typed command reads a period as the decimal point whatever the machine's language.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE uses a comma as its decimal separator. The finally block restores the machine's
		// culture even if Command throws, so later tests parse as before.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { s.Command("wait 1.4", TextWriter.Null); }
		finally { CultureInfo.CurrentCulture = culture; }
		// The waits trace the timeline with no finger down: at 1.4 s speed is still normal, at 1.6
		// s it is slowed to 0.2, at 6.4 s it is not yet paused, and by 6.7 s it is paused with
		// time stopped.
		Assert.Equal(1f, Time.timeScale);
		s.Wait(0.2f);
		Assert.Equal(0.2f, Time.timeScale);
		s.Wait(4.8f);
		Assert.False(s.m_Scene.IsPauseMode());
		s.Wait(0.3f);
		Assert.True(s.m_Scene.IsPauseMode());
		Assert.Equal(0f, Time.timeScale);
		Assert.True(s.m_Scene.m_PauseGame.activeSelf);

		Assert.True(s.Tap("Input"));
		Assert.False(s.m_Scene.IsPauseMode());
		Assert.Equal(1f, Time.timeScale);
		Assert.False(s.m_Scene.m_PauseGame.activeSelf);

		// Three seconds after a drag the game still runs at normal speed.
		s.Drag(100f, 0f);
		s.Wait(3f);
		Assert.Equal(1f, Time.timeScale);

		s.Escape();
		Assert.True(s.m_Scene.IsPauseMode());
		Assert.True(s.Tap("PlayBtn"));
		Assert.Equal(1f, Time.timeScale);

		// Losing and regaining application focus leaves the run paused until PlayBtn is tapped.
		Host.ApplicationPause(true);
		Host.ApplicationPause(false);
		Assert.True(s.m_Scene.IsPauseMode());
		s.Tap("PlayBtn");
		s.Tap("PauseBtn");
		Assert.True(s.m_Scene.IsPauseMode());
	}

	[Fact]
	public void ARunSavedInTheBackgroundComesBackAtTheNextStart()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		s.Drag(0f, 100f);
		Field.Free(gm, 3, Field.Near(gm, 0.5f, 0f));
		s.Frames(1);
		Field.Item(gm, 4, Field.Near(gm, 0.4f, 0f));
		s.Wait(1f);
		gm.m_GamePoint = 77;
		// Pausing the application writes the save, so CheckSaveGame sees it at once.
		Host.ApplicationPause(true);
		Assert.True(gm.CheckSaveGame());

		// Units are sorted by type so the comparison after restart does not depend on dictionary
		// order.
		var units = gm.m_MobCon.Values.Select(p => new { p.m_UnitType, pos = p.GetPos() }).OrderBy(u => u.m_UnitType).ToList();
		int free = gm.m_MonsterCon.Count, items = gm.m_ItemCon.Count, monsters = Field.Count(gm, 1);
		float speed = GameManager.m_MoveSpeed;

		s = Start();
		gm = s.m_Game;
		// A restored run does not open in the start-of-game pause.
		Assert.False(s.m_Scene.m_isPauseGameStart);
		Assert.True(gm.CheckSaveGame());
		Assert.Equal(77, gm.m_GamePoint);
		Assert.Equal("77", gm.m_GamePointLabel.text);
		Assert.Equal(1, gm.m_GameItem);
		Assert.Equal(speed, GameManager.m_MoveSpeed);
		Assert.Equal(free, gm.m_MonsterCon.Count);
		Assert.Equal(monsters, Field.Count(gm, 1));
		Assert.Equal(items, gm.m_ItemCon.Count);
		var back = gm.m_MobCon.Values.OrderBy(p => p.m_UnitType).ToList();
		Assert.Equal(units.Select(u => u.m_UnitType), back.Select(p => p.m_UnitType));
		for (int i = 0; i < back.Count; i++)
			Assert.True(Vector3.Distance(units[i].pos, back[i].GetPos()) < 0.5f);
		Assert.Equal(10f, gm.m_MainCamera.orthographicSize);
	}

	[Fact]
	public void ARewardedVideoRevivesTheLastSnapshotOnce()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		s.Tap("StartBtn");
		s.Drag(0f, 100f);
		Field.Free(gm, 2, Field.Near(gm, 0.5f, 0f));
		s.Frames(2);
		Field.Item(gm, 1, Field.Near(gm, 0.4f, 0f));
		s.Frames(1);
		Field.Monster(gm, 3, GameManager.UnitCenter);
		s.Wait(0.5f);
		Assert.True(gm.m_CapturUI.activeSelf);
		Assert.True(s.m_VideoBtn.activeInHierarchy);

		// Reviving restores the snapshot, which here holds units 1 and 2 and one point and one
		// item, and it counts one watched video.
		Assert.True(s.Command("revive", System.IO.TextWriter.Null));
		Assert.Equal(new[] { 1, 2 }, Field.Group(gm));
		Assert.Equal(1, gm.m_GamePoint);
		Assert.Equal(1, gm.m_GameItem);
		Assert.True(GameManager.m_GameStart);
		Assert.False(gm.m_CapturUI.activeSelf);
		Assert.False(s.m_Scene.m_ReviveBtn.activeSelf);
		Assert.Equal(1, GoogleMobileAd.rewardedVideosWatched);

		// After a second death the video button is hidden and tapping it does nothing, so a run
		// gets one revive.
		Field.Monster(gm, 3, GameManager.UnitCenter);
		s.Wait(0.5f);
		Assert.True(gm.m_CapturUI.activeSelf);
		Assert.False(s.m_VideoBtn.activeInHierarchy);
		Assert.False(s.Tap("VideoBtn"));

		// A new run that ends before its first snapshot revives its start unit.
		s.Tap("ReStartBtn");
		s.Tap("StartBtn");
		Field.Monster(gm, 3, GameManager.UnitCenter);
		s.Wait(0.5f);
		Assert.True(s.Command("revive", System.IO.TextWriter.Null));
		Assert.Equal(new[] { 1 }, Field.Group(gm));
		Assert.True(GameManager.m_GameStart);
	}

	[Fact]
	public void TheCaptureCameraRunsAndTheEndScreenShowsAndSharesTheShot()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// The capture camera is active before the first start and stops within a second of play.
		Assert.True(gm.nowCapturing);
		s.Tap("StartBtn");
		s.Drag(0f, 100f);
		s.Wait(1f);
		Assert.False(gm.nowCapturing);
		Vector3 shotAt = gm.m_ObjCapturCamera.transform.position;
		Assert.False(gm.m_ObjCapturCamera.activeSelf);
		Assert.Equal(-10f, shotAt.z);
		Assert.True(shotAt.y > 1f);

		Field.Monster(gm, 3, GameManager.UnitCenter);
		s.Wait(0.3f);
		Assert.True(gm.m_CapturUI.activeSelf);
		Texture shot = gm._uitextureScreenshot.mainTexture;
		Assert.IsType<Texture2D>(shot);
		s.Wait(0.6f);
		// After 0.6 s the screenshot has turned to 32 degrees, compared to one decimal place.
		Assert.Equal(32f, gm._uitextureScreenshot.transform.localEulerAngles.z, 1);

		Assert.True(s.Tap("ShareBtn"));
		Assert.Equal(1, AndroidSocialGate.shareCount);
		Assert.Same(shot, AndroidSocialGate.sharedTexture);
		// UserCapture shares again after a few frames, so the count reaches two.
		gm.UserCapture();
		s.Frames(3);
		Assert.Equal(2, AndroidSocialGate.shareCount);

		Assert.True(s.Tap("CloseBtn"));
		Assert.False(gm.m_CapturUI.activeSelf);
	}
}
