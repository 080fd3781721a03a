/*
 * Keeps one Google Play services component alive across scenes and answers the plugin's static
 * events for sign-in, cloud saves, leaderboards, gifts and account tokens. Awake claims the static
 * instance and subscribes every handler; after that the class mostly reacts to plugin callbacks. A
 * save runs GoogleSaveMyData, then the screenshot coroutine, then CreateNewSnapshot, and the write
 * result goes back through GoogleLoadData into SaveDataManager; a load runs LoadSavedGames, then
 * ActionGameSaveLoaded, then GoogleLoadData. A leaderboard request made while disconnected is
 * parked in the static m_EventType and replayed when a connection succeeds. On connection the
 * OAuth token is requested, and its handler fills the static account fields and sets OAuthData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GPSManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and returned by Instance(); it stays null until some copy has run Awake.
    /// </summary>
    public static GPSManager _Instance;
    //-----Input Your Leaderboard ID here------
    private const string LEADERBOARD_NAME = "Ranking";
    private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID"; //<-- YOUR LEADERBOARD ID!!
    private const string INCREMENTAL_ACHIEVEMENT_ID = "----";

    /// <summary>
    /// Becomes true once ActionOAuthTokenLoaded has stored a token; nothing here sets it back to
    /// false.
    /// </summary>
    public static bool OAuthData = false;
    public static string m_AccountToken = string.Empty;
    public static string m_Account = string.Empty;

    /// <summary>
    /// Snapshot title used for writing and for reading; ActionGameSaveLoaded ignores loaded
    /// snapshots with any other title.
    /// </summary>
    string m_SaveDataName = "UserData";

    private enum GPSEvent { eNone, eShowLeaderBoard }
    /// <summary>
    /// Static so the static OnShowLeaderBoard can record a pending request;
    /// ActionConnectionResultReceived clears it after serving it.
    /// </summary>
    private static GPSEvent m_EventType = GPSEvent.eNone;
    private GPLeaderBoard loadedLeaderBoard;

    /// <summary>
    /// Latch that lets Update call LoadLeaderBoards once, on the first frame it sees a live
    /// connection, and never again for this component.
    /// </summary>
    bool mydataloding = false;

    // Auth
    bool m_AccountLinkMode;
    public static bool m_JosinAccountMode = false;
    public static string m_JosinAccount = string.Empty;
    static System.Action<GooglePlayResult> scoreRequestCompleteAction;

    static System.Action<GooglePlayResult> achievementComplete_01Action;
    static System.Action<GooglePlayResult> achievementComplete_02Action;

    //-------------------------------
    public static GPSManager Instance()
    {
        return _Instance;
    }
    //-------------------------------
    void Awake()
    {
        // A scene loaded again brings a second copy; the one kept across scenes stays, so the
        // static events below are not answered twice.
        if (_Instance != null && _Instance != this)
        {
            Destroy(this);
            return;
        }
        _Instance = this;
        // Keeps the surviving instance, and with it the event subscriptions below, across scene
        // loads.
        DontDestroyOnLoad(_Instance);

        //---google sign--
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;

        GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
        GooglePlaySavedGamesManager.ActionConflict += ActionConflict;

        // This handler is what replays a leaderboard request deferred by OnShowLeaderBoard.
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

        //----- leaderboard setting-----

        GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
        GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
        GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;

        //----- gift setting------
        GooglePlayManager.ActionSendGiftResultReceived += OnGiftResult;
        GooglePlayManager.ActionPendingGameRequestsDetected += OnPendingGiftsDetected;
        GooglePlayManager.ActionGameRequestsAccepted += OnGameRequestAccepted;

        //----- account ------ 
        GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
        GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;

        GooglePlayManager.ActionAchievementsLoaded += OnAchievmnetsLoadedInfoListner;
    }
    //-------------------------------
    void GoogleLogin()
    {
        Connect();
    }


    //-------------------------------
    void Start()
    {
    }

    //-------------------------------
    public void Connect()
    {
        // Connecting only when not already connected keeps repeated calls from restarting a live
        // session.
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.connect();
        }
    }
    //-------------------------------
    public void Login(bool link)
    {
        // The link flag is recorded even when already connected, although no connection attempt
        // follows in that case.
        m_AccountLinkMode = link;
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.connect();
            // The "ggs" preference is written only when a connection attempt actually starts.
            PlayerPrefs.SetInt("ggs", 1);
        }
    }

    //------------------------------
    void ActionNewGameSaveRequest()
    {
        SA_StatusBar.text = "New  Game Save Requested, Creating new save..";
        Debug.Log("New  Game Save Requested, Creating new save..");
        AndroidMessage.Create("Result", "New Game Save Request");
    }
    public void LoadSavedGames(int nSlot)
    {
        // Saves are written under m_SaveDataName only, so every slot loads that snapshot.
        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(m_SaveDataName);
    }

    //-------------------------------
    void OnConnectionResult(GooglePlayConnectionResult result)
    {
        Debug.Log("OnConnectionResult IsSuccess--------------------------");
    }
    void OnPlayerConnected()
    {

        if (SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.icon != null)
        {
            Debug.Log("---------------------icon OK---------------------");
        }
        else
        {
            Debug.Log("---------------------icon NULL---------------------");
        }
        if (SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.image != null)
        {
            Debug.Log("---------------------image OK---------------------");
        }
        else
        {
            Debug.Log("---------------------image NULL---------------------");
        }

        Debug.Log("---------------------OnPlayerConnected End---------------------");
        // With the player connected, asks for an OAuth token for the current account with the
        // games scope; the answer arrives in ActionOAuthTokenLoaded.
        SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.LoadToken(SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.currentAccount, "oauth2:https://www.googleapis.com/auth/games");
    }

    //------------------------------
    public void GoogleSaveMyData()
    {
        // Without a connection the save is dropped, not queued.
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            return;

        // The data string is captured now, at call time, not when the coroutine resumes at the end
        // of the frame.
        StartCoroutine(MakeScreenshotAndSaveGameData(SaveDataManager.GetDataString()));
    }

    //------------------------------
    public void GoogleLoadData(string strSaveData)
    {
        // Null or empty cloud data counts as no save yet, so the local data is uploaded instead;
        // when disconnected, GoogleSaveMyData returns without doing anything.
        if (strSaveData == null || strSaveData.Equals(string.Empty))
        {
            GoogleSaveMyData();
            return;
        }

        // Split always yields at least one element for a non-empty string, so index 0 exists;
        // "Data,3,7" passes the marker check, while "Other,3,7" is ignored.
        string[] strLoadData = strSaveData.Split(',');

        if (!strLoadData[0].Equals("Data"))
            return;

        // The whole string, marker field included, is handed to SaveDataManager.
        SaveDataManager.LoadGoogleData(strSaveData);
    }
    void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
    {
        Debug.Log("ActionGameSaveLoaded: " + result.Message);

        if (result.IsSucceeded) {
            // Only the snapshot written under m_SaveDataName is applied.
            if (result.Snapshot.meta.Title.Equals(m_SaveDataName)) {
                GoogleLoadData(result.Snapshot.stringData);
            }
        }
    }

    //------------------------------
    void ActionConflict(GP_SnapshotConflict result)
    {
        Debug.Log("Conflict Detected: ");

        GP_Snapshot snapshot = result.Snapshot;
        GP_Snapshot conflictSnapshot = result.ConflictingSnapshot;

        // keep the most recently modified snapshot
        GP_Snapshot resolved = snapshot;
        // When the timestamps are equal, the first snapshot (result.Snapshot) is kept.
        if (snapshot.meta.LastModifiedTimestamp < conflictSnapshot.meta.LastModifiedTimestamp)
        {
            resolved = conflictSnapshot;
        }

        result.Resolve(resolved);
    }

    //------------------------------
    void ActionGameSaveResult(GP_SpanshotLoadResult result)
    {
        // Unsubscribing first makes this handler fire once per save; the coroutine subscribes it
        // again before each CreateNewSnapshot.
        GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
        Debug.Log("ActionGameSaveResult: " + result.Message);

        if (result.IsSucceeded)
        {
            // The written snapshot's data is reloaded into local state through GoogleLoadData, so
            // empty data here starts another save from that method.
            GoogleLoadData(result.Snapshot.stringData);
        }
        else
        {
            Debug.Log("Games Saved: Failed");
        }

        AndroidMessage.Create("Game Save Result", result.Message);
    }

    IEnumerator MakeScreenshotAndSaveGameData(string strSaveData)
    {
        // ReadPixels reads the current render target, so it must run after the frame has finished
        // rendering.
        yield return new WaitForEndOfFrame();

        // The thumbnail is an 8×8 block read from the screen's bottom-left corner.
        int width = 8;
        int height = 8;
        Texture2D Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        Screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        Screenshot.Apply();

        // Played time is always reported as zero.
        long TotalPlayedTime = 0;

        string currentSaveName = m_SaveDataName;
        string description = "SaveDate : " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");
        // Subscribing before CreateNewSnapshot means a quickly delivered result is not missed.
        GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;

        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(currentSaveName,
                                                               description,
                                                               Screenshot,
                                                               strSaveData,
                                                               TotalPlayedTime);

        Destroy(Screenshot);
    }

    public static void OnShowLeaderBoard()
    {
        // When disconnected, a connection attempt starts and the request is remembered; the board
        // appears from ActionConnectionResultReceived once the connection succeeds.
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.connect();
           m_EventType = GPSEvent.eShowLeaderBoard;
        }
        else
        {
            GooglePlayManager.Instance.ShowLeaderBoardById(LEADERBOARD_ID);
        }
    }
    //--------------------------

    void Update()
    {
        // Polls every frame until the first connected frame, then the latch stops further loads.
        if (mydataloding == false)
        {
            if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
            {
                GooglePlayManager.Instance.LoadLeaderBoards();
                mydataloding = true;
            }
        }
    }

    //-------------------
    public void ReportAchievement(string code)
    {
    }

    void OnAchievementUpdated(GooglePlayResult result)
    {
    }

    //-------------------
    public static void UpdateScore(int score)
    {
        // A score reported while disconnected is lost; UpdateConnectScore only delays the call by
        // one second and does not retry.
        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
            // One-shot subscription: OnLeaderBoardsLoaded removes itself the first time it runs.
            GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
            // The same score is submitted twice, once by leaderboard name and once by ID.
            GooglePlayManager.Instance.SubmitScore(LEADERBOARD_NAME, score, string.Empty);
            GooglePlayManager.Instance.SubmitScoreById(LEADERBOARD_ID, score, string.Empty);
        }
    }

    //-------------------
    static void OnLeaderBoardsLoaded(GooglePlayResult result)
    {
        // Removing itself here is what keeps each += from firing more than once.
        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
    }

    //---------------------
    void OnPlayerDisconnected()
    {
    }

    private IEnumerator UpdateConnectScore(int _Score)
    {
        yield return new WaitForSeconds(1f);
        UpdateScore(_Score);        // Score Submit
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            // Only a successful connection consumes the pending event; after a failure it stays
            // set, so the next successful connection still shows the board.
            if (m_EventType == GPSEvent.eShowLeaderBoard)
            {
                GooglePlayManager.Instance.ShowLeaderBoardById(LEADERBOARD_ID);
                m_EventType = GPSEvent.eNone;
            }
        }
        else
        {
            AN_PoupsProxy.showMessage("Cnnection failed", result.code.ToString());
            Debug.Log("Cnnection failed with code: " + result.code.ToString());
        }
    }

    //------------
    void OnScoreSubmited(GP_LeaderboardResult result)
    {
        // After each submission the boards are reloaded, again through the self-removing one-shot
        // handler.
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
        GooglePlayManager.Instance.LoadLeaderBoards();
    }

    //-------------
    void ActionScoreRequestReceived(GooglePlayResult obj)
    {
        SA_StatusBar.text = "Scores Load Finished";
        // GetLeaderBoard returns null here when the plugin has not loaded the board with
        // LEADERBOARD_ID.
        loadedLeaderBoard = GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID);
        if (loadedLeaderBoard == null)
        {
            Debug.Log("No Leaderboard found");
            return;
        }

        // Only all-time scores from the social collection are listed.
        List<GPScore> scores = loadedLeaderBoard.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.SOCIAL);
        foreach (GPScore score in scores)
        {
            Debug.Log("OnScoreUpdated " + score.Rank + " " + score.PlayerId + " " + score.LongScore);
        }
    }

    //-------------
    void OnGiftResult(GooglePlayGiftRequestResult result)
    {
        AN_PoupsProxy.showMessage("Gfit Send Complete", "Gift Send Result: " + result.code.ToString());
    }

    void OnPendingGiftsDetected(List<GPGameRequest> gifts)
    {
        // Answering YES in this dialog opens the plugin's request-accept dialog through
        // OnPromtGiftDialogClose.
        AndroidDialog dialog = AndroidDialog.Create("Pending Gifts Detected", "You got few gifts from your friends, do you whant to take a look?");
        dialog.ActionComplete += OnPromtGiftDialogClose;
    }

    void OnPromtGiftDialogClose(AndroidDialogResult res)
    {
        switch (res)
        {
            // Every other answer closes the dialog without further action.
            case AndroidDialogResult.YES:
                GooglePlayManager.Instance.ShowRequestsAccepDialog();
                break;
        }
    }

    void OnGameRequestAccepted(List<GPGameRequest> gifts)
    {
        foreach (GPGameRequest r in gifts)
        {
            // Shows one popup per accepted request, with its payload in the text.
            AN_PoupsProxy.showMessage("Gfit Accepted", r.playload + " is excepted");
        }
    }

    //-----------
    void ActionOAuthTokenLoaded(string token)
    {
        m_AccountToken = token;
        // The stored account is the Play Games player ID, not the device account name.
        m_Account = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId;

        OAuthData = true;
        Debug.Log(string.Format("ActionOAuthTokenLoaded {0}", m_Account));
    }

    //-----------
    void ActionAvailableDeviceAccountsLoaded(List<string> accounts)
    {
        string str = "Device contains following google accounts:\n";
        // The text is built from the plugin's deviceGoogleAccountList rather than the accounts
        // argument.
        foreach (string acc in SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList)
        {
                str += acc + "\n";                
        }
        AndroidDialog dialog = AndroidDialog.Create(
                              "Accounts Loaded",
                              str,
                              "Sign With Fitst one",
                              "Do Nothing"
                          );
        dialog.ActionComplete += SighDialogComplete;
    }

    //---------------
    void SighDialogComplete(AndroidDialogResult res)
    {
        if (res == AndroidDialogResult.YES)
        {
            // YES signs in with the first device account at index 0, the one listed first in the
            // dialog text.
            GooglePlayConnection.Instance.connect(SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList[0]);
        }
    }


    //----- incremental Achievement Info------
    void OnAchievmnetsLoadedInfoListner(GooglePlayResult res)
    {
        // Looks up the achievement under INCREMENTAL_ACHIEVEMENT_ID each time the achievement list
        // finishes loading.
        GPAchievement info = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(INCREMENTAL_ACHIEVEMENT_ID);
    }
}
