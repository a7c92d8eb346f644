// Stand-in for the Unity engine: only the members that the project's code calls, so that it
// builds and runs with the .NET SDK. No update loop and no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Object
    {
        public static void DontDestroyOnLoad(Object target)
        {
            // No scene here ever destroys an object, so every object is kept already.
        }
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        public GameObject(string name)
        {
        }

        // Creates the component and calls its Awake, private or not, as the engine does.
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            MethodInfo awake = componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (awake != null)
            {
                awake.Invoke(component, null);
            }
            return component;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }
    }

    public static class Time
    {
        // Seconds since the process started.
        public static float realtimeSinceStartup
        {
            get { return (float)(DateTime.Now - System.Diagnostics.Process.GetCurrentProcess().StartTime).TotalSeconds; }
        }
    }

    public static class Social
    {
        // Set by a platform's Activate.
        public static ISocialPlatform Active;

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }

    // Values are kept in memory for the run.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void Save()
        {
            // Nothing to write: the values live in memory for the run.
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene active;

        // Keeps the name of the scene that loaded.
        public static void LoadScene(string sceneName)
        {
            active.name = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }
    }
}

// GPManager imports this namespace and uses nothing from it; a namespace needs a type to exist.
namespace UnityEngine.UI
{
    internal class Graphic
    {
    }
}
