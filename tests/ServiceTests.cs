/*
 * Drives AdMobManager and GPSManager against the GoogleMobileAd and Google Play classes, which the
 * tests read directly. Services answer on later frames, so each test makes a call and runs Frames
 * before checking both sides. On the service side that means banner positions, the shown
 * leaderboard, submitted scores and popup texts. On the game side it means the static flags on
 * AdMobManager and GPSManager and the SaveData setting.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>AdMobManager and GPSManager on the ad and Play-games stand-ins.</summary>
public class ServiceTests : GameTest
{
	[Fact]
	public void BannersInterstitialAndVideoFollowTheAdService()
	{
		// Build is used without Start, so the first frame can be checked on its own. After it the
		// ad service is set up, a placeholder banner is shown and no banner is loaded yet.
		Scene s = Scene.Build(m_Dir);
		AdMobManager ads = AdMobManager.Inst();
		s.Frames(1);
		GoogleMobileAdBanner top = GoogleMobileAd.banners[0], middle = GoogleMobileAd.banners[1];
		Assert.True(GoogleMobileAd.IsInited);
		Assert.Equal(TextAnchor.UpperCenter, top.anchor);
		Assert.False(ads.BannerHide());
		Assert.True(ads.m_CIBanner.activeSelf);
		Assert.False(s.m_VideoBtn.activeSelf);

		// On the second frame the top banner is on screen and the video is loaded, which shows the
		// video button and hides the placeholder.
		s.Frames(1);
		Assert.False(ads.m_CIBanner.activeSelf);
		Assert.True(top.IsOnScreen);
		Assert.False(middle.IsOnScreen);
		Assert.True(AdMobManager.VIDEO_LOAD);
		Assert.True(s.m_VideoBtn.activeSelf);

		ads.BannerShow();
		Assert.Equal(0, top.x);
		Assert.Equal(50, top.y);
		ads.RouletteBannerShow();
		// The roulette position puts the banner 110 above the bottom of the screen.
		Assert.Equal(Screen.height - 50 - 60, top.y);
		ads.LowerCenterBanner(true);
		Assert.True(middle.IsOnScreen);
		ads.LowerCenterBanner(false);
		Assert.False(middle.IsOnScreen);
		// BannerHide returns true only when a banner was actually hidden; it returned false before
		// any banner loaded.
		Assert.True(ads.BannerHide());
		Assert.False(top.IsOnScreen);

		// The interstitial covers the game, closes and is loaded again; the game is not paused by it.
		s.Tap("StartBtn");
		s.Drag(100f, 0f);
		Assert.True(GoogleMobileAd.IsInterstitialReady);
		// showAdmob stays true until the interstitial closes two frames later. A new one is then
		// loaded, and the game is not paused.
		AdMobManager.ShowInterstitial();
		Assert.True(AdMobManager.showAdmob);
		s.Frames(1);
		Assert.True(GoogleMobileAd.IsInterstitialOnScreen);
		s.Frames(2);
		Assert.False(GoogleMobileAd.IsInterstitialOnScreen);
		Assert.True(GoogleMobileAd.IsInterstitialReady);
		Assert.False(AdMobManager.showAdmob);
		Assert.False(s.m_Scene.IsPauseMode());
		Assert.True(s.m_Game.CheckSaveGame());
	}

	[Fact]
	public void SigningInGivesTheTokenAndAccount()
	{
		Scene s = Start();
		// Sign-in finishes two frames after the tap. It copies the player id and token into
		// GPSManager and stores "ggs" as 1.
		Assert.True(s.Tap("LoginBtn"));
		Assert.NotEqual(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		s.Frames(2);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Assert.Equal(GooglePlayManager.Instance.player.playerId, GPSManager.m_Account);
		Assert.Equal(GooglePlayManager.Instance.token, GPSManager.m_AccountToken);
		Assert.True(GPSManager.OAuthData);
		Assert.Equal(1, PlayerPrefs.GetInt("ggs"));
	}

	[Fact]
	public void TheLeaderboardShowsOnceConnectedAndARunsEndSubmitsItsScore()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;
		// RankBtn connects first, and the leaderboard is shown one frame later.
		Assert.True(s.Tap("RankBtn"));
		Assert.Null(GooglePlayManager.Instance.shownLeaderBoard);
		s.Frames(1);
		Assert.Equal("YOUR_LEADERBOARD_ID", GooglePlayManager.Instance.shownLeaderBoard);

		s.Tap("StartBtn");
		Field.Free(gm, 2, Field.Near(gm, 0.5f, 0f));
		s.Frames(1);
		// The score is set to 42 before the boss ends the run; four frames later 42 is on both
		// boards under the signed-in account.
		gm.m_GamePoint = 42;
		Field.Monster(gm, 3, GameManager.UnitCenter);
		s.Frames(4);
		GPLeaderBoard board = GooglePlayManager.Instance.GetLeaderBoard("YOUR_LEADERBOARD_ID");
		GPScore score = board.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.SOCIAL).Single();
		Assert.Equal(42, score.LongScore);
		Assert.Equal(GPSManager.m_Account, score.PlayerId);
		Assert.Equal(42, GooglePlayManager.Instance.GetLeaderBoard("Ranking").GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).Single().LongScore);
		Assert.Equal("Scores Load Finished", SA_StatusBar.text);
	}

	[Fact]
	public void WithoutAnAccountSignInFailsAndNothingIsSubmitted()
	{
		Scene s = Start();
		// With no device accounts, sign-in fails with a popup, and neither the score update nor
		// the save reaches the service.
		GooglePlayManager.Instance.deviceGoogleAccountList.Clear();
		s.Tap("RankBtn");
		s.Frames(1);
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		Assert.Contains("Cnnection failed: SIGN_IN_REQUIRED", AN_PoupsProxy.shown);
		Assert.Null(GooglePlayManager.Instance.shownLeaderBoard);
		GPSManager.UpdateScore(5);
		GPSManager.Instance().GoogleSaveMyData();
		s.Frames(3);
		Assert.Null(GooglePlayManager.Instance.GetLeaderBoard("YOUR_LEADERBOARD_ID"));
		Assert.DoesNotContain(AN_PoupsProxy.shown, m => m.StartsWith("Game Save Result"));
	}

	[Fact]
	public void SavedGamesKeepTheNewerVersionAndApplyIt()
	{
		Scene s = Start();
		GPSManager gps = GPSManager.Instance();
		// Connect is run a frame before the save, which then writes "Data,50,0,1" locally.
		gps.Connect();
		s.Frames(1);
		SaveDataManager.m_UnitData.AddGold(50);
		gps.GoogleSaveMyData();
		s.Frames(2);
		Assert.Contains(AN_PoupsProxy.shown, m => m.StartsWith("Game Save Result"));
		Assert.Equal("Data,50,0,1", FN.GetString("SaveData"));

		// Another device saved a newer version meanwhile: it wins and is applied here.
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		// A version saved elsewhere 60 seconds later wins and replaces the local data, setting
		// gold to 70.
		GooglePlaySavedGamesManager.Instance.SaveFromOtherDevice("UserData", "Data,70,9,1,2", now + 60000);
		gps.GoogleSaveMyData();
		s.Frames(2);
		Assert.Equal(70, SaveDataManager.m_UnitData.m_Gold);
		Assert.Equal("Data,70,9,1,2", FN.GetString("SaveData"));

		// An older one loses.
		SaveDataManager.m_UnitData.AddGold(5);
		// A version 60 seconds older is ignored, so the local 75 gold is kept and written.
		GooglePlaySavedGamesManager.Instance.SaveFromOtherDevice("UserData", "Data,1,1,1", now - 60000);
		gps.GoogleSaveMyData();
		s.Frames(2);
		Assert.Equal("Data,75,9,1,2", FN.GetString("SaveData"));

		// A string that does not start as save data leaves the gold unchanged.
		gps.GoogleLoadData("Junk,1,1,1");
		Assert.Equal(75, SaveDataManager.m_UnitData.m_Gold);
		// Loading a slot brings the saved version back.
		SaveDataManager.m_UnitData.AddGold(5);
		// Loading slot 1 brings back the saved 75 over the local 80.
		gps.LoadSavedGames(1);
		s.Frames(1);
		Assert.Equal(75, SaveDataManager.m_UnitData.m_Gold);
	}

	[Fact]
	public void GiftAndAccountDialogsAreAnswered()
	{
		Scene s = Start();
		GooglePlayManager.Instance.ReceiveGameRequest("10 gold");
		s.Frames(1);
		AndroidDialog gifts = AndroidDialog.shown.Single();
		// Accepting a gift shows a popup naming it; declining (1006) shows nothing about it.
		gifts.Click(AndroidDialogResult.YES);
		s.Frames(1);
		Assert.Contains("Gfit Accepted: 10 gold is excepted", AN_PoupsProxy.shown);

		GooglePlayManager.Instance.ReceiveGameRequest("1 gem");
		s.Frames(1);
		AndroidDialog.shown.Single().Click(AndroidDialogResult.NO);
		s.Frames(1);
		Assert.DoesNotContain(AN_PoupsProxy.shown, m => m.Contains("1 gem"));

		GooglePlayManager.Instance.RetrieveDeviceGoogleAccounts();
		s.Frames(1);
		AndroidDialog accounts = AndroidDialog.shown.Single();
		Assert.Contains(GooglePlayManager.Instance.deviceGoogleAccountList[0], accounts.message);
		// The accounts dialog names the first device account, and YES connects with that account.
		accounts.Click(AndroidDialogResult.YES);
		s.Frames(1);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Assert.Equal(GooglePlayManager.Instance.deviceGoogleAccountList[0], GooglePlayManager.Instance.currentAccount);
	}
}
