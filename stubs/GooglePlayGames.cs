// Stand-in for the Google Play Games plugin, a sign-in service that is not rebuilt here: only what
// GPManager calls. Sign-in always succeeds; scores, achievements and saved games are kept in memory
// for the run.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ISavedGameClient
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance;

        private PlayGamesClientConfiguration config;
        private PlayGamesLocalUser user = new PlayGamesLocalUser();
        private Dictionary<string, SavedGameFile> savedGames = new Dictionary<string, SavedGameFile>();

        // The last value reported under each id.
        public Dictionary<string, double> Progress = new Dictionary<string, double>();
        public Dictionary<string, long> Scores = new Dictionary<string, long>();

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            Instance = new PlayGamesPlatform();
            Instance.config = config;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public ISavedGameClient SavedGame
        {
            get { return this; }
        }

        /// <summary>
        /// Only writes a log line here, while the plugin opens the achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements UI shown");
        }

        /// <summary>
        /// Only writes a log line here, while the plugin opens the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard UI shown");
        }

        /// <summary>
        /// Stores the value and calls back at once with true even when nobody is signed in, while
        /// the plugin sends it to the service and reports the service's answer later.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            callback(true);
        }

        /// <summary>
        /// Like ReportProgress here: the score is kept in memory and answered at once with true.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            callback(true);
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!config.SavedGamesEnabled)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!user.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            SavedGameFile game;
            if (!savedGames.TryGetValue(filename, out game))
            {
                game = new SavedGameFile();
                game.Filename = filename;
                savedGames[filename] = game;
            }
            callback(SavedGameRequestStatus.Success, game);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameFile game = savedGames[metadata.Filename];
            game.Data = updatedBinaryData;
            game.Description = updateForMetadata.UpdatedDescription;
            game.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime;
            callback(SavedGameRequestStatus.Success, game);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            completedCallback(SavedGameRequestStatus.Success, savedGames[metadata.Filename].Data ?? new byte[0]);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    public class SavedGameFile : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public string Description;
        public TimeSpan TotalTimePlayed { get; set; }
        public byte[] Data;
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public class PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled;

        public class Builder
        {
            private PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            public Builder EnableSavedGames()
            {
                config.SavedGamesEnabled = true;
                return this;
            }

            /// <summary>
            /// Ignored in this stub, while the plugin's builder adds the Google+ scope to sign-in.
            /// </summary>
            public Builder RequireGooglePlus()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return config;
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError,
        BadInputError
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public string UpdatedDescription;
        public TimeSpan UpdatedPlayedTime;

        public class Builder
        {
            private SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                update.UpdatedPlayedTime = playedTime;
                return this;
            }

            public Builder WithUpdatedDescription(string description)
            {
                update.UpdatedDescription = description;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }
}
