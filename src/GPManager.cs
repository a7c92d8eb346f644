/*
 * Wraps the Google Play Games social platform for sign-in, leaderboard and achievement reports,
 * and cloud save and load of the game's binary data, and it also hands out capped free gems once
 * per day per key. Init must run first so Play Games becomes the platform behind Social; the other
 * social calls check Social.localUser.authenticated and skip or fail without it. Save and load
 * each go through OpenSavedGame and then a chain of Play Games callbacks. Failures and finished
 * saves are reported through the static CloudComplete, while a successful load imports the data
 * and reloads the Logo scene instead. Free-gem eligibility compares yyMMddHH integers from
 * ToIntDate and falls back to an NTP query when the stored network date drifts from the device
 * date.
 */
using TileTK;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System;
using System.Net;
using System.Net.Sockets;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;

public class GPManager : MonoBehaviour
{
    /// <summary>
    /// String IDs of leaderboards (leaderboard_*) and achievements (achievement_*); ReportScore and
    /// ReportProgress pass whatever ID they get straight to Social.
    /// </summary>
    public const string leaderboard_gold_score      = "com.RENVOFEN.FeeDog.ios.leader_gold";
    public const string leaderboard_combo_score     = "com.RENVOFEN.FeeDog.ios.leader_combo";
    public const string leaderboard_star_score      = "com.RENVOFEN.FeeDog.ios.leader_star";
    public const string leaderboard_level_score     = "com.RENVOFEN.FeeDog.ios.leader_level";
    public const string achievement_level_10_clear  = "com.RENVOFEN.FeeDog.ios.ach_level10";
    public const string achievement_level_20_clear  = "com.RENVOFEN.FeeDog.ios.ach_level20";
    public const string achievement_level_30_clear  = "com.RENVOFEN.FeeDog.ios.ach_level30";
    public const string achievement_level_40_clear  = "com.RENVOFEN.FeeDog.ios.ach_level40";
    public const string achievement_level_50_clear  = "com.RENVOFEN.FeeDog.ios.ach_level50";
    public const string achievement_level_60_clear  = "com.RENVOFEN.FeeDog.ios.ach_level60";
    public const string achievement_level_70_clear  = "com.RENVOFEN.FeeDog.ios.ach_level70";
    public const string achievement_level_80_clear  = "com.RENVOFEN.FeeDog.ios.ach_level80";
    public const string achievement_level_90_clear  = "com.RENVOFEN.FeeDog.ios.ach_level90";
    public const string achievement_level_95_clear  = "com.RENVOFEN.FeeDog.ios.ach_level95";
    public const string achievement_level_100_clear = "com.RENVOFEN.FeeDog.ios.ach_level100";
    public const string achievement_combo_10        = "com.RENVOFEN.FeeDog.ios.ach_combo10";
    public const string achievement_combo_50        = "com.RENVOFEN.FeeDog.ios.ach_combo50";
    public const string achievement_combo_100       = "com.RENVOFEN.FeeDog.ios.ach_combo100";
    public const string achievement_combo_150       = "com.RENVOFEN.FeeDog.ios.ach_combo150";
    public const string achievement_combo_200       = "com.RENVOFEN.FeeDog.ios.ach_combo200";
    public const string achievement_combo_250       = "com.RENVOFEN.FeeDog.ios.ach_combo250";
    public const string achievement_combo_300       = "com.RENVOFEN.FeeDog.ios.ach_combo300";
    public const string achievement_combo_350       = "com.RENVOFEN.FeeDog.ios.ach_combo350";
    public const string achievement_combo_400       = "com.RENVOFEN.FeeDog.ios.ach_combo400";
    public const string achievement_combo_450       = "com.RENVOFEN.FeeDog.ios.ach_combo450";
    public const string achievement_bomb            = "com.RENVOFEN.FeeDog.ios.ach_bomb";
    public const string achievement_impact          = "com.RENVOFEN.FeeDog.ios.ach_impact";
    public const string achievement_delicious_choco = "com.RENVOFEN.FeeDog.ios.ach_choco";
    public const string achievement_poison          = "com.RENVOFEN.FeeDog.ios.ach_poison";
    public const string achievement_fishs_bone      = "com.RENVOFEN.FeeDog.ios.ach_fish";
    public const string achievement_no_more_bad_food= "com.RENVOFEN.FeeDog.ios.ach_badfood";

    /// <summary>
    /// The single saved-game slot that both SaveToCloud and LoadFromCloud open, so each save
    /// replaces the copy a later load reads.
    /// </summary>
    public const string savefilename = "qssumfeedog.qsm";

    /// <summary>
    /// Both Awake and the Instance getter assign this, so a GPManager placed in a scene becomes the
    /// singleton once it wakes.
    /// </summary>
    private static GPManager _instance;
    public static float LastBackBtnClickTime;
    /// <summary>
    /// Gets two flags: the first is true on every save path and false on every load path, and the
    /// second tells whether the step succeeded. Only one callback is held, so starting a new save
    /// or load replaces it.
    /// </summary>
    public static System.Action<bool, bool> CloudComplete = null;
    // Time.realtimeSinceStartup at the last cloud save.
    private float LastSaveTime;
    // The NTP server that NtpTime asks.
    public static string NtpHost = "pool.ntp.org";

    public static GPManager Instance
    {
        get
        {
            // Creates a persistent GameObject on first use; AddComponent runs Awake at once, which
            // also sets _instance.
            if (_instance == null)
            {
                GameObject go = new GameObject("GPManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent(typeof(GPManager)) as GPManager;
            }
            return _instance;
        }
    }
    void Awake()
    {
        _instance = this;
    }
	
	/// <summary>
	/// Builds a configuration with saved games enabled, registers it, then calls Activate so
	/// Social.* calls go to Play Games. Login, reporting and cloud saves all depend on this having
	/// run.
	/// </summary>
	public void Init()
	{
		DontDestroyOnLoad(this);
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames().RequireGooglePlus().Build();

		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
	}
	
	/// <summary>
	/// Only logs the result; no other code in this class reacts to it.
	/// </summary>
	void OnCloudInitAction(ISN_Result result) {
		if(result.IsSucceeded) {
			Debug.Log ("iCloud Init Success");
		} else {
			Debug.Log ("iCloud Init Failed.");
		}
	}
	
	/// <summary>
	/// When the user is already signed in, the callback runs synchronously with true and no
	/// platform call is made, and a null callback is simply skipped. Otherwise the callback goes to
	/// Authenticate, which reports the result later.
	/// </summary>
	public static void Login(System.Action<bool> callback)
	{
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(callback);
        }
        else
        {
            if (callback != null)
            {
                callback(true);
            }
        }
	}
    public static bool CheckLogin()
    {
        return Social.localUser.authenticated;
    }
    public void ShowAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}
	
	public void ShowLeaderboardUI()
	{
		Social.ShowLeaderboardUI();
	}
	
	/// <summary>
	/// When the user is not signed in, nothing is sent and the callback is never invoked.
	/// </summary>
	public void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
	{
        if (CheckLogin())
        {
            Social.ReportProgress(achievementID, progress, callback);
        }
	}
	
	/// <summary>
	/// As in ReportProgress, being signed out means no report and no callback.
	/// </summary>
	public void ReportScore(long score, string board, System.Action<bool> callback)
	{
        if (CheckLogin())
        {
            Social.ReportScore(score, board, callback);
        }
	}

    /// <summary>
    /// Turns a GK_SaveResult into a save outcome: (true, true) on success, (true, false) on
    /// failure.
    /// </summary>
    void HandleActionGameSaved (GK_SaveResult res) 
    {
        Debug.Log("StartSave ret");
        if(res.IsSucceeded) 
        {
            if (CloudComplete != null)
            {
                CloudComplete(true, true);
            }
        } 
        else 
        {
            if (CloudComplete != null)
            {
                CloudComplete(true, false);
            }
        }
    }


    // CloudSave Callback
    public void SaveToCloud(System.Action<bool, bool> NewCallBack)
    {
        CloudComplete = NewCallBack;
        // Sign-in is started but not awaited: the save is reported as failed at once, and the
        // caller must retry after sign-in completes.
        if (!CheckLogin())
        {
            Login(null);
            if (CloudComplete != null)
            {
                CloudComplete(true, false);
            }
            return;
        }
        OpenSavedGame(savefilename, true);
    }

    /// <summary>
    /// Both branches open the same slot, read from cache or network, and settle conflicts by
    /// keeping the copy with the longest played time. Only the completion callback differs.
    /// </summary>
    void OpenSavedGame(string filename, bool bSave)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        if(bSave)
        {
            savedGameClient.OpenWithAutomaticConflictResolution(filename,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime,
                OnSavedGameOpenedToSave);
        }
        else // Load
        {
            savedGameClient.OpenWithAutomaticConflictResolution(filename,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime,
                OnSavedGameOpenedToRead);
        }
    }
    void OnSavedGameOpenedToSave(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // The local data is taken when the slot has opened, not when the save was requested.
            byte[] savedData = SecurityPlayerPrefs.ExtractBinary();

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // Played time is the opened copy's total plus this session's play since the last save,
            // so the conflict rule keeps the copy played longest.
            TimeSpan playedTime = game.TotalTimePlayed + TimeSpan.FromSeconds(Time.realtimeSinceStartup - LastSaveTime);
            // Example: an opened copy with 600 s, realtimeSinceStartup 900 and LastSaveTime 300
            // gives 600 + 600 = 1200 s. Resetting LastSaveTime keeps the next save from counting
            // those 600 s again. Because it starts at 0, the first save of a session adds all the
            // time since startup.
            LastSaveTime = Time.realtimeSinceStartup;
            SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(playedTime)
            .WithUpdatedDescription("Saved game at " + DateTime.Now).Build();

            // OnSavedGameWritten reports the final result of this commit through CloudComplete.
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
        }
        else
        {
            if (CloudComplete != null)
            {
                CloudComplete(true, false);
            }
        }
    }

    void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            if (CloudComplete != null)
            {
                CloudComplete(true, true);
            }
        }
        else
        {
            if (CloudComplete != null)
            {
                CloudComplete(true, false);
            }
        }
    }

    /// <summary>
    /// Only the first fetched saved game is used, and an empty list or a failed fetch counts as a
    /// failed load. The handler is subscribed before LoadData runs, so its result reaches
    /// HandleActionDataLoaded.
    /// </summary>
    void HandleActionSavesFetched(GK_FetchResult res) 
    {
        Debug.Log("Load Start Fetch");
        if(res.IsSucceeded) 
        {
            if(res.SavedGames.Count > 0 ) 
            {
                GK_SavedGame g = res.SavedGames[0];
                g.ActionDataLoaded += HandleActionDataLoaded;
                g.LoadData();
                Debug.Log("Load Start Fetch Success");
            } 
            else // No Load Data
            {
                if (CloudComplete != null)
                {
                    CloudComplete(false, false);
                }
            }
        } 
        else 
        {
            if (CloudComplete != null)
            {
                CloudComplete(false, false);
            }
        }
    }

    void HandleActionDataLoaded (GK_SaveDataLoaded res) 
    {
        Debug.Log("Load Start Load");
        if(res.IsSucceeded) 
        {
            // A successful import reloads the Logo scene instead of calling CloudComplete.
            if (SecurityPlayerPrefs.ImportBinary(res.SavedGame.Data))
            {
                Debug.Log("Load Start Load Sucess");
                LoadingScene.LoadScene("Logo");
                return;
            }
        } 
        else 
        {
            if (CloudComplete != null)
            {
                CloudComplete(false, false);
            }
        }
    }

    /// <summary>
    /// Works like SaveToCloud but for loading: without sign-in it starts Login and reports (false,
    /// false) at once, and otherwise it opens the slot in read mode.
    /// </summary>
    public void LoadFromCloud(System.Action<bool, bool> NewCallBack)
    {
        CloudComplete = NewCallBack;
        if (!CheckLogin())
        {
            Login(null);
            if (CloudComplete != null)
            {
                CloudComplete(false, false);
            }
            return;
        }
        OpenSavedGame(savefilename, false);
    }
    /// <summary>
    /// Reads the whole binary blob of the opened slot and hands it to OnSavedGameDataRead.
    /// </summary>
    void OnSavedGameOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
        }
        else
        {
            if (CloudComplete != null)
            {
                CloudComplete(false, false);
            }
        }
    }

    /// <summary>
    /// Imported data takes effect by reloading the Logo scene rather than through CloudComplete. A
    /// failed read or a rejected import reports (false, false).
    /// </summary>
    void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if(status == SavedGameRequestStatus.Success)
        {
            if (SecurityPlayerPrefs.ImportBinary(data))
            {
                LoadingScene.LoadScene("Logo");
            }
            else
            {
                if (CloudComplete != null)
                {
                    CloudComplete(false, false);
                }
            }
        }
        else
        {
            if (CloudComplete != null)
            {
                CloudComplete(false, false);
            }
        }
    }

    // 정말 무료 프리미엄 충전소
    public static int GiveFreeGem(int Amount)
    {
        // Adds Amount to the stored "FreeGem" total, capped at GameData.PROFIT_MAX, and returns
        // how much was really added. A zero or negative Amount changes nothing and returns 0.
        if(Amount > 0)
        {
            int Prev = SecurityPlayerPrefs.GetInt("FreeGem", 0);
            // The sum Prev + Amount is computed only when it stays below PROFIT_MAX. Example: Prev
            // 1,999,999,990 and Amount 50 fail this test, so the total becomes 2,000,000,000 and
            // the method returns 10.
            if (Prev < GameData.PROFIT_MAX - Amount)
            {
                // 충전
                SecurityPlayerPrefs.SetInt("FreeGem", Prev + Amount);
            }
            else
            {
                // 가득참
                SecurityPlayerPrefs.SetInt("FreeGem", GameData.PROFIT_MAX);
            }
            // The new total is saved before it is read back for the return value.
            SecurityPlayerPrefs.Save();

            return (SecurityPlayerPrefs.GetInt("FreeGem", 0) - Prev);
        }
        else
        {
            return 0;
        }
    }


    /// <summary>
    /// Grants gems only when CheckFreeDate accepts the date stored under DataName. It then stamps
    /// DataName with the current yyMMddHH, so that key pays nothing more until a later local day.
    /// Returns the amount added (0 if already at the cap), or -1 when the key is not eligible.
    /// </summary>
    public static int GiveFreeGem(string DataName, int Amount)
    {
        if (CheckFreeDate(SecurityPlayerPrefs.GetInt(DataName, 0)))
        {
            Amount = GiveFreeGem(Amount);
            SecurityPlayerPrefs.SetInt(DataName, LocalTime());
            SecurityPlayerPrefs.Save();

            return Amount;
        }

        return -1;
    }

    /// <summary>
    /// An empty name is not eligible; otherwise the stored date for that key (0 if never set) is
    /// checked.
    /// </summary>
    public static bool CheckFreeDate(string DataName)
    {
        if (DataName.Length <= 0)
            return false;

        return CheckFreeDate(SecurityPlayerPrefs.GetInt(DataName, 0));
    }

    /// <summary>
    /// Eligible when the local yyMMdd (ToIntDate / 100) is greater than DateValue's, so a key that
    /// was never stamped (0) passes. The NTP branch refreshes the stored network date when the
    /// query works, then refuses if that date is 3 or more days behind the device date.
    /// </summary>
    public static bool CheckFreeDate(int DateValue)
    {
        int localtime = LocalTime();

        int payloadNTP = SecurityPlayerPrefs.GetInt("FreeGem_LastNTP", 0);
        // 24시간 한정인데 작은 단위로 해 씹을수도 있어서, NTP로 서버에서 체크해 조금 띄워 본다.
        if (Mathf.Abs(payloadNTP / 100 - localtime / 100) > 1)
        {
            DateTime now = NtpTime();
            // This is the fallback NtpTime returns on any failure, so the stored network date is
            // left as it was.
            if (now.Year == 1900 && now.Month == 9 && now.Day == 19)
            {
                // 안왔다.
            }
            else
            {
                payloadNTP = ToIntDate(now);
                SecurityPlayerPrefs.SetInt("FreeGem_LastNTP", payloadNTP);
                SecurityPlayerPrefs.Save();
            }
            // 네트워크 시간과 날짜가 3일 이상 차이 나면 막는다.
            if (ToIntDate(DateTime.Now.AddDays(-3)) / 100 >= payloadNTP / 100)
            {
                // After a failed query the older stored network date is used here, so a device
                // clock 3 or more days ahead of it is refused.
                return false;
            }
        }

        // payloadTime를 확인
        return (localtime / 100 > DateValue / 100);
    }

    /// <summary>
    /// Packs a time as yyMMddHH in an int. Example: year % 100 = 31, month 7, day 9, hour 5 gives
    /// 31000000 + 70000 + 900 + 5 = 31070905, and dividing by 100 drops the hour for day
    /// comparisons.
    /// </summary>
    public static int ToIntDate(DateTime Value)
    {
        int intvalue = 0;

        intvalue += (Value.Year % 100) * 1000000;
        intvalue += Value.Month * 10000;
        intvalue += Value.Day * 100;
        intvalue += Value.Hour;

        return intvalue;
    }

    /// <summary>
    /// Sends one 48-byte client request over UDP port 123 to the first address NtpHost resolves to,
    /// then decodes the server's transmit timestamp as time since 1900. The DNS lookup and the
    /// receive, with its 1-second timeout, block the calling thread. Any exception yields the fixed
    /// fallback date that CheckFreeDate recognises.
    /// </summary>
    public static DateTime NtpTime()
    {
        try
        {
            // NTP Message length is at least 48 bytes
            byte[] ntpData = new byte[48];

            // Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3, Mode = 3 (Client Mode)

            IPAddress[] addresses = Dns.GetHostEntry(NtpHost).AddressList;

            // The UDP port number assigned to NTP is 123
            IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
            // NTP uses UDP

            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(ipEndPoint);
                socket.ReceiveTimeout = 1000;

                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();
            }


            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;

            //Get the seconds part
            ulong intPart =
                ((ulong)ntpData[serverReplyTime] << 24) |
                ((ulong)ntpData[serverReplyTime + 1] << 16) |
                ((ulong)ntpData[serverReplyTime + 2] << 8) |
                ((ulong)ntpData[serverReplyTime + 3]);

            //Get the seconds fraction
            ulong fractPart =
                ((ulong)ntpData[serverReplyTime + 4] << 24) |
                ((ulong)ntpData[serverReplyTime + 5] << 16) |
                ((ulong)ntpData[serverReplyTime + 6] << 8) |
                ((ulong)ntpData[serverReplyTime + 7]);

            // The fraction counts units of 1/2^32 s, so 0x80000000 adds 500 ms. ulong keeps
            // intPart * 1000 from overflowing.
            ulong milliseconds = (intPart * 1000ul) + (fractPart * 1000ul / 0x100000000ul);

            //**UTC** time                                                                                                                                                     
            DateTime networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

            return networkDateTime;
        }
        catch (Exception e)
        {
            Debug.Log("Could not get NTP time");
            Debug.Log(e);
            // This exact date is what CheckFreeDate treats as "no answer".
            return new DateTime(1900, 9, 19);
        }
    }
    /// <summary>
    /// The device-local current time, packed as yyMMddHH.
    /// </summary>
    public static int LocalTime()
    {
        return ToIntDate(DateTime.Now);
    }
}
