/*
 * Types a localized tip into a text field for a few specific levels, clears it for others, and can
 * slide the field up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DriverTipsText : MonoBehaviour {

  Text tipField;

  string holdToContinue = "tips.holdToContinue";
  string skipTurn = "tips.skipTurn";

  void Start() {
    tipField = GetComponent<Text>();
  }

  public void ChooseTip(string chapterNumber, string levelNumber) {
    // A call before Start has cached the Text component shows nothing.
    if (tipField == null)
      return;
    gameObject.SetActive(true);
    // Numbers are compared as two-digit strings, so "1" does not match "01".
    if (chapterNumber == "01" && (levelNumber == "01" || levelNumber == "05")) {
      Animate(StreamData.T(holdToContinue));
    } else if (chapterNumber == "01" && (levelNumber == "03" || levelNumber == "06")) {
      Animate(StreamData.T(skipTurn));
    } else {
      Animate("");
    }
  }

  public void Animate (string nextText) {
    StartCoroutine(DoAnimate(nextText));
  }

  IEnumerator<object> DoAnimate (string nextText) {
    if (nextText.Length > 0) {
      float durationInSec = 0.8f;
      for (float i = 0f; i <= durationInSec; i += Time.deltaTime) {
        // Remove(n) keeps the first n characters, with n being (length - 1) times the eased
        // fraction, so the last character appears only at the final assignment. For "Hold" halfway
        // through, n is (int)1.5 = 1, showing "H".
        tipField.text = nextText.Remove(System.Math.Max(0, System.Math.Min(nextText.Length-1, (int)((nextText.Length-1) * TweenCore.Easing.QuadInOut(i / durationInSec)))));
        yield return -1;
      }
    }
    tipField.text = nextText;
  }

  public bool HasText () {
    return tipField != null && tipField.text.Length > 0;
  }

  public void MoveToUpperPosition () {
    StartCoroutine(MoveToUpperPosition(120));
  }

  IEnumerator<object> MoveToUpperPosition (int targetY) {
    float durationInSec = 1.8f;
    float initialY = tipField.rectTransform.anchoredPosition.y;
    for (float i = 0f; i <= durationInSec; i += Time.deltaTime) {
      // Eases the y position toward the target on an exponential curve over 1.8 s, then snaps it
      // to the exact value.
      tipField.rectTransform.anchoredPosition = new Vector2(tipField.rectTransform.anchoredPosition.x, Mathf.Lerp(initialY, targetY, TweenCore.Easing.ExpoIn(i / durationInSec)));
      yield return -1;
    }
    tipField.rectTransform.anchoredPosition = new Vector2(tipField.rectTransform.anchoredPosition.x, targetY);
  }

}
