/*
 * Holds two public GameObject references and has no behaviour of its own.
 */
using UnityEngine;

public class GameDataChecker : MonoBehaviour {
    public GameObject TargetPrefabData;
    public GameObject TargetGameData;
}
