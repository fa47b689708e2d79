/*
 * Exposes GameData.gotoNextLevel as a public instance method that UI events can call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GotoNextLevelOnInput : MonoBehaviour {
  public void gotoNextLevel() {
    GameData.gotoNextLevel();
  }
}
