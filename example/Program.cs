// The start: does the engine's part and sets GPManager going through the stand-ins in stubs/.
using UnityEngine;
using UnityEngine.SceneManagement;

GPManager manager = GPManager.Instance;
manager.Init();
GPManager.Login(signedIn => Debug.Log("Login: " + signedIn));
manager.ReportScore(1200, GPManager.leaderboard_gold_score, reported => Debug.Log("ReportScore: " + reported));
manager.SaveToCloud((isSave, success) => Debug.Log("SaveToCloud: " + isSave + ", " + success));
manager.LoadFromCloud((isSave, success) => Debug.Log("LoadFromCloud: " + isSave + ", " + success));
Debug.Log("Scene loaded: " + SceneManager.GetActiveScene().name);
