/*
 * Switches between two shader quality levels by setting the global maximum LOD to 201 or 1000,
 * swapping the two buttons' sprites and turning a ticker to the angle for that level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DriverQualitySwitch : MonoBehaviour {

  public RectTransform Ticker;

  public Button perfs;
  public Button quality;

  const int PerfAngle = -50;
  const int QualityAngle = -125;

  public Vector2 positionsOffset;

  Vector3 tickerTarget;

  void Start() {
    perfs.onClick.AddListener(OnPerfClick);
    quality.onClick.AddListener(OnQualityClick);
    // Only a global LOD of exactly 201 counts as performance, and any other value shows quality.
    StartCoroutine(MoveTickerToTarget(Shader.globalMaximumLOD == 201 ? PerfAngle : QualityAngle));
  }

  void OnDestroy() {
    perfs.onClick.RemoveListener(OnPerfClick);
    quality.onClick.RemoveListener(OnQualityClick);
  }

  void OnPerfClick() {
    Shader.globalMaximumLOD = 201;
    perfs.GetComponent<Image>().sprite = perfs.spriteState.highlightedSprite;
    quality.GetComponent<Image>().sprite = quality.spriteState.disabledSprite;
    StartCoroutine(MoveTickerToTarget(PerfAngle));
  }

  void OnQualityClick() {
    Shader.globalMaximumLOD = 1000;
    quality.GetComponent<Image>().sprite = quality.spriteState.highlightedSprite;
    perfs.GetComponent<Image>().sprite = perfs.spriteState.disabledSprite;
    StartCoroutine(MoveTickerToTarget(QualityAngle));
  }

  private IEnumerator<object> MoveTickerToTarget(float targetAngle) {
    // eulerAngles reports -50 as 310, and LerpAngle still takes the 75-degree short way to -125
    // instead of going around.
    float initialAngle = Ticker.eulerAngles.z;
    float durationInSec = 0.4f; // sec
    for (float i = 0f; i <= durationInSec*0.9f; i += Time.deltaTime) {
      Ticker.eulerAngles = new Vector3(Ticker.eulerAngles.x, Ticker.eulerAngles.y, Mathf.LerpAngle(initialAngle, targetAngle, Tweens.TweenRewindEase(i / durationInSec)));
      yield return -1;
    }
    // The loop ends at 90% of the duration, so the angle is snapped to the target afterward.
    Ticker.eulerAngles = new Vector3(Ticker.eulerAngles.x, Ticker.eulerAngles.y, targetAngle);
  }
}
