using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using TileTK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GPManagerTests
{
    // GPManager as the example creates it.
    static GPManager Start()
    {
        GPManager manager = GPManager.Instance;
        manager.Init();
        return manager;
    }

    [Fact]
    public void SignedOutReportsNothing()
    {
        GPManager manager = Start();
        List<bool> answers = new List<bool>();

        // While signed out, neither report may call its callback or reach the platform's records.
        Assert.False(GPManager.CheckLogin());
        manager.ReportScore(10, GPManager.leaderboard_gold_score, answers.Add);
        manager.ReportProgress(GPManager.achievement_bomb, 100, answers.Add);

        Assert.Empty(answers);
        Assert.Empty(PlayGamesPlatform.Instance.Scores);
        Assert.Empty(PlayGamesPlatform.Instance.Progress);
    }

    [Fact]
    public void SignedInReportsReachThePlatform()
    {
        GPManager manager = Start();
        List<bool> answers = new List<bool>();

        GPManager.Login(answers.Add);
        manager.ReportScore(10, GPManager.leaderboard_gold_score, answers.Add);
        manager.ReportProgress(GPManager.achievement_bomb, 100, answers.Add);

        Assert.True(GPManager.CheckLogin());
        // There is one answer each from Login, ReportScore and ReportProgress, in that order.
        Assert.Equal(new[] { true, true, true }, answers);
        Assert.Equal(10, PlayGamesPlatform.Instance.Scores[GPManager.leaderboard_gold_score]);
        Assert.Equal(100, PlayGamesPlatform.Instance.Progress[GPManager.achievement_bomb]);
    }

    [Fact]
    public void CloudSaveIsRestoredByLoad()
    {
        GPManager manager = Start();
        GPManager.Login(null);
        List<string> answers = new List<string>();
        SecurityPlayerPrefs.SetInt("Gold", 300);
        // Another device saved 30 hours of play.
        ISavedGameClient cloud = PlayGamesPlatform.Instance.SavedGame;
        // The stub hands back the same file object for a given name, so copy later shows what
        // SaveToCloud committed.
        ISavedGameMetadata copy = null;
        cloud.OpenWithAutomaticConflictResolution(GPManager.savefilename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, game) => copy = game);
        cloud.CommitUpdate(copy, new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(TimeSpan.FromHours(30)).Build(),
            new byte[0], (status, game) => { });

        manager.SaveToCloud((isSave, success) => answers.Add(isSave + "," + success));
        cloud.OpenWithAutomaticConflictResolution(GPManager.savefilename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, game) => copy = game);
        SecurityPlayerPrefs.SetInt("Gold", 5);
        SceneManager.LoadScene("Game");
        manager.LoadFromCloud((isSave, success) => answers.Add(isSave + "," + success));

        // Only the save answers; a successful load is expected to give no callback, and instead to
        // restore Gold to 300 and load the Logo scene.
        Assert.Equal(new[] { "True,True" }, answers);
        // The save adds this session's play to the copy's played time.
        Assert.InRange(copy.TotalTimePlayed, TimeSpan.FromHours(30), TimeSpan.FromHours(30) + TimeSpan.FromSeconds(Time.realtimeSinceStartup));
        Assert.Equal(300, SecurityPlayerPrefs.GetInt("Gold", 0));
        Assert.Equal("Logo", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CloudFailsSignedOutOrWithNothingSaved()
    {
        List<string> answers = new List<string>();
        Action<bool, bool> callback = (isSave, success) => answers.Add(isSave + "," + success);
        SecurityPlayerPrefs.SetInt("Gold", 7);

        // Each Start re-runs Init, so these two calls are made signed out: the save answers
        // True,False and the load answers False,False.
        Start().SaveToCloud(callback);
        Start().LoadFromCloud(callback);
        GPManager manager = Start();
        GPManager.Login(null);
        // When signed in, opening creates an empty file and ReadBinaryData returns an empty array.
        // ImportBinary rejects that array, so the load answers False,False and Gold stays at 7.
        manager.LoadFromCloud(callback);

        Assert.Equal(new[] { "True,False", "False,False", "False,False" }, answers);
        Assert.Equal(7, SecurityPlayerPrefs.GetInt("Gold", 0));
    }

    [Fact]
    public void ImportRefusesDataThatDoesNotDecrypt()
    {
        SecurityPlayerPrefs.SetInt("Gold", 1);
        byte[] data = SecurityPlayerPrefs.ExtractBinary();
        SecurityPlayerPrefs.SetInt("Gold", 2);
        byte[] changed = (byte[])data.Clone();
        // The cipher text ends the blob, so this flips one of its bits and the tag check fails.
        changed[changed.Length - 1] ^= 1;

        Assert.False(SecurityPlayerPrefs.ImportBinary(new byte[0]));
        // Dropping the last byte keeps the blob over 28 bytes, so it fails the tag check rather
        // than the length check.
        Assert.False(SecurityPlayerPrefs.ImportBinary(data[..(data.Length - 1)]));
        Assert.False(SecurityPlayerPrefs.ImportBinary(changed));
        Assert.Equal(2, SecurityPlayerPrefs.GetInt("Gold", 0));
        Assert.True(SecurityPlayerPrefs.ImportBinary(data));
        Assert.Equal(1, SecurityPlayerPrefs.GetInt("Gold", 0));
    }

    [Fact]
    public void FreeGemStopsAtProfitMax()
    {
        SecurityPlayerPrefs.SetInt("FreeGem", 10);
        // GiveFreeGem returns what it granted and adds it to FreeGem: 10 + 50 = 60.
        Assert.Equal(50, GPManager.GiveFreeGem(50));
        Assert.Equal(60, SecurityPlayerPrefs.GetInt("FreeGem", 0));

        Assert.Equal(0, GPManager.GiveFreeGem(0));
        Assert.Equal(60, SecurityPlayerPrefs.GetInt("FreeGem", 0));

        SecurityPlayerPrefs.SetInt("FreeGem", GameData.PROFIT_MAX - 20);
        // Only the 20 gems left below PROFIT_MAX are granted, and the balance stops there.
        Assert.Equal(20, GPManager.GiveFreeGem(50));
        Assert.Equal(GameData.PROFIT_MAX, SecurityPlayerPrefs.GetInt("FreeGem", 0));
    }

    [Fact]
    public void DailyFreeGemIsGrantedOnceADay()
    {
        GPManager.NtpHost = "127.0.0.1";
        NtpServer server = new NtpServer("127.0.0.1", 123);
        try
        {
            // A new key per run, so a grant stored by an earlier run cannot block this one.
            string key = "FreeGem_Daily_" + Guid.NewGuid();
            SecurityPlayerPrefs.SetInt("FreeGem", 0);

            Assert.Equal(DateTime.UtcNow.Date, GPManager.NtpTime().Date);
            Assert.Equal(50, GPManager.GiveFreeGem(key, 50));
            // A second grant under the same key on the same day is refused with -1 and adds
            // nothing.
            Assert.Equal(-1, GPManager.GiveFreeGem(key, 50));
            Assert.Equal(50, SecurityPlayerPrefs.GetInt("FreeGem", 0));
            Assert.False(GPManager.CheckFreeDate(""));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void DailyFreeGemIsRefusedWithNoNetworkDate()
    {
        GPManager.NtpHost = "127.0.0.1";
        SecurityPlayerPrefs.SetInt("FreeGem_LastNTP", 0);

        // With no server answering, NtpTime is expected to fall back to this fixed date, and the
        // daily grant is refused.
        Assert.Equal(new DateTime(1900, 9, 19), GPManager.NtpTime());
        Assert.Equal(-1, GPManager.GiveFreeGem("FreeGem_Daily_" + Guid.NewGuid(), 50));
    }
}
