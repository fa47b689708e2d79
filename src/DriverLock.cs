/*
 * Shows a count as the width of a child image, flickering the width toward `remaining` whenever
 * they differ and hiding both images once the width is zero.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DriverLock : MonoBehaviour {

  Image remainingImage;
  RawImage LockImage;

  public int remaining = 2;

  void Start() {
    remainingImage = GetComponentInChildren<Image>();
    LockImage = GetComponentInChildren<RawImage>();
  }
  bool animating = false;
  void Update () {
    if (remaining != remainingImage.rectTransform.sizeDelta.x && !animating) {

      animating = true;
      // diff is the old width minus the target, e.g. 2 to 1 gives 1. The last tick snaps to the
      // target and clears the flag so a later change can animate.
      float diff = remainingImage.rectTransform.sizeDelta.x - remaining;
      AnimationHelper.Animations.AnimateOverTime01(this, 0.7f, i => {
        remainingImage.rectTransform.sizeDelta = new Vector2(remaining + diff * Tweens.TweenFlicker(i), remainingImage.rectTransform.sizeDelta.y);
        if (i == 1) {
          remainingImage.rectTransform.sizeDelta = new Vector2(remaining, remainingImage.rectTransform.sizeDelta.y);
          animating = false;
        }
      });
    }

    LockImage.enabled = remainingImage.rectTransform.sizeDelta.x > 0;
    remainingImage.enabled = remainingImage.rectTransform.sizeDelta.x > 0;
  }

}
