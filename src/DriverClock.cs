/*
 * Drives a clock from time-progress events: `progress` is written by the event handler, the rewind
 * coroutine and an idle bump, and Update turns it into the hand's rotation and the image fill. A
 * lower incoming value starts a rewind during which events stop moving the clock, and a lull in
 * events plays a small repeating bump.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DriverClock : MonoBehaviour {

  public float rewindAnimationDurationInSeconds = 24.0f;

  public RectTransform Ticker;
  public Image TimePassed;

  public float progress = 0f;

  public float cantWaitAnimationAcc = 0.0f;

  public float lastOnTimeProgress = 0.0f;

  bool animatingRewind = false;

  void Start() {
    EventManager<GameRules.EventTimeProgress>.StartListening(OnTimeProgress);
  }

  void OnDestroy () {
    EventManager<GameRules.EventTimeProgress>.StopListening(OnTimeProgress);
  }

  void OnTimeProgress (GameRules.EventTimeProgress evt) {
    lastOnTimeProgress = Time.time;
    // A lower value means time went backwards, so the rewind plays instead of easing, and only one
    // can run at a time.
    if (progress > evt.progress && !animatingRewind) {
      StartCoroutine(AnimateRewind());
    }
    if (!animatingRewind)
      progress = Mathf.Lerp(progress, evt.progress, 0.09f);
  }

  IEnumerator<object> AnimateRewind () {
    animatingRewind = true;
    float total = rewindAnimationDurationInSeconds;
    for (float i = 0; i <= (total * 0.9f); i += Time.deltaTime) {
      yield return -1;
      progress = 1-Tweens.TweenRewindEase(1 - ((total - i) / total));
    }
    animatingRewind = false;
  }

  IEnumerator<object> AnimateCantWait () {
    animatingRewind = true;
    float total = rewindAnimationDurationInSeconds;
    for (float i = 0; i <= (total * 0.9f); i += Time.deltaTime) {
      yield return -1;
      progress = 1-Tweens.TweenRewindEase(1 - ((total - i) / total));
    }
    animatingRewind = false;
  }

  void Update () {
    // Progress 0.5 turns the hand to -180 degrees.
    Ticker.eulerAngles = new Vector3(Ticker.eulerAngles.x, Ticker.eulerAngles.y, -360 * progress);


    // After 0.2 s without events, each idle second plays a 0.3 s bump of up to 0.035 that ends
    // back on the starting value.
    if (!animatingRewind && Time.time > lastOnTimeProgress + 0.2f) {
      cantWaitAnimationAcc += Time.deltaTime;
      if (cantWaitAnimationAcc > 1f) {
        cantWaitAnimationAcc--;
        float initialProgress = progress;
        AnimationHelper.Animations.AnimateOverTime01(this, 0.3f, i => {
          progress = initialProgress + 0.035f - Tweens.RewindEase2(i)*0.035f;
          if (i == 1) progress = initialProgress;
        });
      }
    }
    TimePassed.fillAmount = progress;
  }

}
