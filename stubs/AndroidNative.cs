// Stand-in for the Android Native plug-in's Google Play games, saved games, dialogs and share: a
// sign-in service, not rebuilt. Play-games calls are answered on the next frame (Host.Post), as the
// plug-in's Java side does, but ShowLeaderBoardById, which shows the board at once. Connecting signs
// in with the device's first account; tokens, leaderboards and snapshots are kept in memory; scores
// are only those submitted. A few calls stand for the other side (another device's save, a friend's
// gift): their comments say so.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_Instance;
		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					var go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<T>();
				}
				return s_Instance;
			}
		}
	}
}

public enum GPConnectionState { STATE_CONNECTED, STATE_DISCONNECTED, STATE_CONNECTING }
public enum GP_ConnectionResultCode { SUCCESS = 0, SIGN_IN_REQUIRED = 4 }
public enum GP_GamesStatusCodes { STATUS_OK = 0, STATUS_CLIENT_RECONNECT_REQUIRED = 2, STATUS_SNAPSHOT_NOT_FOUND = 4000 }
public enum GPBoardTimeSpan { ALL_TIME }
public enum GPCollectionType { GLOBAL, SOCIAL }
public enum AndroidDialogResult { YES, NO }

public class GooglePlayResult
{
	public GP_GamesStatusCodes Response;
	public string Message;
	public GooglePlayResult(GP_GamesStatusCodes code, string message) { Response = code; Message = message; }
	public bool IsSucceeded { get { return Response == GP_GamesStatusCodes.STATUS_OK; } }
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GP_LeaderboardResult : GooglePlayResult
{
	public GP_LeaderboardResult(GP_GamesStatusCodes code, string message) : base(code, message) { }
}

public class GooglePlayGiftRequestResult
{
	public GP_GamesStatusCodes code;
}

public class GPGameRequest
{
	public string playload;
}

public class GPAchievement { }

public class GooglePlayerTemplate
{
	public string playerId;
	public Texture2D icon;
	public Texture2D image;
}

public class GPScore
{
	public int Rank;
	public string PlayerId;
	public long LongScore;
}

public class GPLeaderBoard
{
	public string Id;
	public string Name;
	readonly Dictionary<string, long> m_Best = new Dictionary<string, long>();

	internal void Submit(string playerId, long score)
	{
		long best;
		if (!m_Best.TryGetValue(playerId, out best) || score > best) m_Best[playerId] = score;
	}

	/// <summary>Each player's best score, highest first.</summary>
	public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection)
	{
		var list = new List<GPScore>();
		foreach (var kv in m_Best) list.Add(new GPScore { PlayerId = kv.Key, LongScore = kv.Value });
		list.Sort((a, b) => b.LongScore.CompareTo(a.LongScore));
		for (int i = 0; i < list.Count; i++) list[i].Rank = i + 1;
		return list;
	}
}

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	public static event Action ActionPlayerConnected = delegate { };
	public static event Action ActionPlayerDisconnected = delegate { };
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
	public static GPConnectionState state { get; private set; }

	static GooglePlayConnection() { Host.OnReset += Clear; Clear(); }
	static void Clear()
	{
		ActionPlayerConnected = delegate { };
		ActionPlayerDisconnected = delegate { };
		ActionConnectionResultReceived = delegate { };
		state = GPConnectionState.STATE_DISCONNECTED;
	}

	public void connect() { connect(null); }

	/// <summary>Signs in with the account, or the device's first one; fails when the device has none.</summary>
	public void connect(string accountName)
	{
		if (state == GPConnectionState.STATE_CONNECTED || state == GPConnectionState.STATE_CONNECTING) return;
		state = GPConnectionState.STATE_CONNECTING;
		Host.Post(() =>
		{
			List<string> accounts = GooglePlayManager.Instance.deviceGoogleAccountList;
			string account = accountName ?? (accounts.Count > 0 ? accounts[0] : null);
			if (account == null || !accounts.Contains(account))
			{
				state = GPConnectionState.STATE_DISCONNECTED;
				ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SIGN_IN_REQUIRED });
				return;
			}
			GooglePlayManager.Instance.SignIn(account);
			state = GPConnectionState.STATE_CONNECTED;
			ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
			ActionPlayerConnected();
		});
	}
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public static event Action<GooglePlayResult> ActionAchievementUpdated = delegate { };
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited = delegate { };
	public static event Action<GooglePlayResult> ActionScoresListLoaded = delegate { };
	public static event Action<GooglePlayGiftRequestResult> ActionSendGiftResultReceived = delegate { };
	public static event Action<List<GPGameRequest>> ActionPendingGameRequestsDetected = delegate { };
	public static event Action<List<GPGameRequest>> ActionGameRequestsAccepted = delegate { };
	public static event Action<string> ActionOAuthTokenLoaded = delegate { };
	public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded = delegate { };
	public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded = delegate { };

	static GooglePlayManager() { Host.OnReset += Clear; Clear(); }
	static void Clear()
	{
		ActionAchievementUpdated = delegate { };
		ActionScoreSubmited = delegate { };
		ActionScoresListLoaded = delegate { };
		ActionSendGiftResultReceived = delegate { };
		ActionPendingGameRequestsDetected = delegate { };
		ActionGameRequestsAccepted = delegate { };
		ActionOAuthTokenLoaded = delegate { };
		ActionAvailableDeviceAccountsLoaded = delegate { };
		ActionAchievementsLoaded = delegate { };
		ActionLeaderboardsLoaded = delegate { };
	}

	/// <summary>The Google accounts on this device: the machine's user.</summary>
	public List<string> deviceGoogleAccountList = new List<string> { Environment.UserName + "@device" };
	public string currentAccount { get; private set; }
	public GooglePlayerTemplate player { get; private set; }
	public string token { get; private set; }
	/// <summary>The leaderboard on screen, or null.</summary>
	public string shownLeaderBoard { get; private set; }

	readonly Dictionary<string, GPLeaderBoard> m_Boards = new Dictionary<string, GPLeaderBoard>();
	readonly HashSet<string> m_LoadedBoards = new HashSet<string>();
	readonly List<GPGameRequest> m_PendingRequests = new List<GPGameRequest>();

	internal void SignIn(string account)
	{
		currentAccount = account;
		byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(account));
		player = new GooglePlayerTemplate { playerId = "g" + Convert.ToHexString(hash, 0, 8) };
	}

	static bool Connected { get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }

	/// <summary>
	/// The scope is ignored here. The token is a random GUID string, unlike a real OAuth token from
	/// Google.
	/// </summary>
	public void LoadToken(string accountName, string scope)
	{
		Host.Post(() =>
		{
			if (!Connected || accountName != currentAccount) return;
			token = Guid.NewGuid().ToString("N");
			ActionOAuthTokenLoaded(token);
		});
	}

	public void RetrieveDeviceGoogleAccounts()
	{
		Host.Post(() => ActionAvailableDeviceAccountsLoaded(new List<string>(deviceGoogleAccountList)));
	}

	/// <summary>
	/// Unlike the real call, which opens Google Play's leaderboard screen, this only records the id
	/// while connected. Nothing appears and no event is raised.
	/// </summary>
	public void ShowLeaderBoardById(string leaderboardId)
	{
		if (Connected) shownLeaderBoard = leaderboardId;
	}

	GPLeaderBoard Board(string id, string name)
	{
		foreach (GPLeaderBoard b in m_Boards.Values)
			if (b.Id == id || (name != null && b.Name == name)) return b;
		return m_Boards[id] = new GPLeaderBoard { Id = id, Name = name ?? id };
	}

	/// <summary>
	/// The tag is ignored in this stub.
	/// </summary>
	public void SubmitScore(string leaderboardName, long score, string tag) { Submit(Board(leaderboardName, leaderboardName), score); }
	public void SubmitScoreById(string leaderboardId, long score, string tag) { Submit(Board(leaderboardId, null), score); }
	void Submit(GPLeaderBoard board, long score)
	{
		Host.Post(() =>
		{
			if (!Connected)
			{
				ActionScoreSubmited(new GP_LeaderboardResult(GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED, "not connected"));
				return;
			}
			board.Submit(player.playerId, score);
			ActionScoreSubmited(new GP_LeaderboardResult(GP_GamesStatusCodes.STATUS_OK, "score submitted"));
		});
	}

	/// <summary>Loads every board with its scores.</summary>
	public void LoadLeaderBoards()
	{
		Host.Post(() =>
		{
			if (!Connected)
			{
				ActionLeaderboardsLoaded(new GooglePlayResult(GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED, "not connected"));
				return;
			}
			m_LoadedBoards.UnionWith(m_Boards.Keys);
			ActionLeaderboardsLoaded(new GooglePlayResult(GP_GamesStatusCodes.STATUS_OK, "leaderboards loaded"));
			ActionScoresListLoaded(new GooglePlayResult(GP_GamesStatusCodes.STATUS_OK, "scores loaded"));
		});
	}

	/// <summary>Null until the board has been loaded.</summary>
	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		return m_LoadedBoards.Contains(leaderboardId) ? m_Boards[leaderboardId] : null;
	}

	/// <summary>
	/// Always null in this stub. The real manager returns the achievement once achievements have
	/// been loaded.
	/// </summary>
	public GPAchievement GetAchievement(string achievementId) { return null; }

	/// <summary>The other side: a friend's gift request reaches this player.</summary>
	public void ReceiveGameRequest(string playload)
	{
		Host.Post(() =>
		{
			m_PendingRequests.Add(new GPGameRequest { playload = playload });
			ActionPendingGameRequestsDetected(new List<GPGameRequest>(m_PendingRequests));
		});
	}

	/// <summary>The inbox of gifts: the player accepts all that are pending.</summary>
	public void ShowRequestsAccepDialog()
	{
		Host.Post(() =>
		{
			var accepted = new List<GPGameRequest>(m_PendingRequests);
			m_PendingRequests.Clear();
			ActionGameRequestsAccepted(accepted);
		});
	}
}

public class GP_SnapshotMeta
{
	public string Title;
	public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public string stringData;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot;
	public GP_SpanshotLoadResult(GP_Snapshot snapshot, GP_GamesStatusCodes code, string message) : base(code, message) { Snapshot = snapshot; }
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;
	internal Action<GP_Snapshot> m_Resolve;
	public void Resolve(GP_Snapshot snapshot) { m_Resolve(snapshot); }
}

public class GooglePlaySavedGamesManager : SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>
{
	public static event Action ActionNewGameSaveRequest = delegate { };
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
	public static event Action<GP_SnapshotConflict> ActionConflict = delegate { };
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };

	static GooglePlaySavedGamesManager() { Host.OnReset += Clear; Clear(); }
	static void Clear()
	{
		ActionNewGameSaveRequest = delegate { };
		ActionGameSaveLoaded = delegate { };
		ActionConflict = delegate { };
		ActionGameSaveResult = delegate { };
	}

	readonly Dictionary<string, GP_Snapshot> m_Snapshots = new Dictionary<string, GP_Snapshot>();
	readonly Dictionary<string, GP_Snapshot> m_Conflicts = new Dictionary<string, GP_Snapshot>();

	static bool Connected { get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }

	public void CreateNewSnapshot(string name, string description, Texture2D image, string data, long playedTime)
	{
		var snapshot = new GP_Snapshot { stringData = data };
		snapshot.meta.Title = name;
		snapshot.meta.LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		Host.Post(() =>
		{
			if (!Connected)
			{
				ActionGameSaveResult(new GP_SpanshotLoadResult(null, GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED, "not connected"));
				return;
			}
			GP_Snapshot remote;
			if (!m_Conflicts.TryGetValue(name, out remote))
			{
				m_Snapshots[name] = snapshot;
				ActionGameSaveResult(new GP_SpanshotLoadResult(snapshot, GP_GamesStatusCodes.STATUS_OK, "snapshot saved"));
				return;
			}
			Conflict(name, snapshot, remote, chosen => ActionGameSaveResult(new GP_SpanshotLoadResult(chosen, GP_GamesStatusCodes.STATUS_OK, "snapshot saved")));
		});
	}

	// Both versions go to ActionConflict; the one given to Resolve is kept.
	void Conflict(string name, GP_Snapshot mine, GP_Snapshot remote, Action<GP_Snapshot> done)
	{
		m_Conflicts.Remove(name);
		var conflict = new GP_SnapshotConflict { Snapshot = mine, ConflictingSnapshot = remote };
		conflict.m_Resolve = chosen =>
		{
			m_Snapshots[name] = chosen;
			done(chosen);
		};
		ActionConflict(conflict);
	}

	/// <summary>Opens the snapshot; when another device saved it meanwhile, the conflict is raised
	/// first and the version chosen in Resolve is kept and loaded (saving meets it the same way).</summary>
	public void LoadSpanshotByName(string name)
	{
		Host.Post(() =>
		{
			GP_Snapshot local, remote;
			if (!Connected)
			{
				ActionGameSaveLoaded(new GP_SpanshotLoadResult(null, GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED, "not connected"));
				return;
			}
			bool other = m_Conflicts.TryGetValue(name, out remote);
			if (!m_Snapshots.TryGetValue(name, out local) && other)
			{
				m_Conflicts.Remove(name);
				m_Snapshots[name] = local = remote;
				other = false;
			}
			if (other)
				Conflict(name, local, remote, chosen => ActionGameSaveLoaded(new GP_SpanshotLoadResult(chosen, GP_GamesStatusCodes.STATUS_OK, "snapshot loaded")));
			else if (local != null)
				ActionGameSaveLoaded(new GP_SpanshotLoadResult(local, GP_GamesStatusCodes.STATUS_OK, "snapshot loaded"));
			else
				ActionGameSaveLoaded(new GP_SpanshotLoadResult(null, GP_GamesStatusCodes.STATUS_SNAPSHOT_NOT_FOUND, "snapshot not found"));
		});
	}

	/// <summary>The other side: another device of this player saves the snapshot at that time.</summary>
	public void SaveFromOtherDevice(string name, string data, long lastModifiedTimestamp)
	{
		var snapshot = new GP_Snapshot { stringData = data };
		snapshot.meta.Title = name;
		snapshot.meta.LastModifiedTimestamp = lastModifiedTimestamp;
		m_Conflicts[name] = snapshot;
	}
}

public static class SA_StatusBar
{
	public static string text = string.Empty;
}

/// <summary>Messages shown on the device's screen, oldest first.</summary>
public static class AN_PoupsProxy
{
	public static readonly List<string> shown = new List<string>();
	static AN_PoupsProxy() { Host.OnReset += shown.Clear; }
	/// <summary>
	/// In this stub the message is only recorded, where the real call pops up a native Android
	/// message box.
	/// </summary>
	public static void showMessage(string title, string message) { shown.Add(title + ": " + message); }
}

public static class AndroidMessage
{
	public static void Create(string title, string message) { AN_PoupsProxy.showMessage(title, message); }
}

/// <summary>A yes/no dialog on screen until Click gives the player's answer.</summary>
public class AndroidDialog
{
	public static readonly List<AndroidDialog> shown = new List<AndroidDialog>();
	static AndroidDialog() { Host.OnReset += shown.Clear; }
	public event Action<AndroidDialogResult> ActionComplete = delegate { };
	public string message;

	public static AndroidDialog Create(string title, string message) { return Create(title, message, "Yes", "No"); }
	/// <summary>
	/// In this stub the title and button labels are ignored and no native dialog appears. The
	/// dialog waits in shown until Click is called.
	/// </summary>
	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		var dialog = new AndroidDialog { message = message };
		shown.Add(dialog);
		return dialog;
	}

	public void Click(AndroidDialogResult result)
	{
		shown.Remove(this);
		ActionComplete(result);
	}
}

/// <summary>The system's share sheet: it keeps what was handed to it.</summary>
public static class AndroidSocialGate
{
	public static int shareCount;
	public static Texture2D sharedTexture;
	static AndroidSocialGate() { Host.OnReset += () => { shareCount = 0; sharedTexture = null; }; }
	/// <summary>
	/// In this stub no Android share sheet opens. Caption, message and package pattern are ignored,
	/// and only the count and the last texture are kept.
	/// </summary>
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
	{
		shareCount++;
		sharedTexture = texture;
	}
}

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message, Texture2D texture)
	{
		AndroidSocialGate.StartShareIntent(caption, message, texture, string.Empty);
	}
}
