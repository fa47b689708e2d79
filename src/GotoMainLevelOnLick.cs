/*
 * Registers a click listener on this object's Button in Start, so each click loads the
 * LevelSelector scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GotoMainLevelOnLick : MonoBehaviour {
  void Start() {
    GetComponent<Button>().onClick.AddListener(() => {
      SceneManager.LoadScene("LevelSelector");
    });
  }
}
