/*
 * Sweeps a line renderer segment from `from` to `to`, reporting each tick and the end to
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DriverTPVFX : MonoBehaviour {

  public Vector3 from;
  public Vector3 to;

  // Use this for initialization
  void Start () {

  }

  LineRenderer lineRenderer;

  // Update is called once per frame
  void Update () {
  }

  public void Animate (float duration, Action<float> onTick, Action onFinish) {
    lineRenderer = GetComponent<LineRenderer>();
    AnimationHelper.Animations.AnimateOverTime01(this, duration, i => {
      // Point 0 uses QuintIn of i + 0.3 and sits at `to` once i reaches 0.7, since Vector3.Lerp
      // clamps above 1. Point 1 eases out over the whole run.
      lineRenderer.SetPosition(0, Vector3.Lerp(from, to, TweenCore.Easing.QuintIn(i + .3f)));
      lineRenderer.SetPosition(1, Vector3.Lerp(from, to, TweenCore.Easing.QuintOut(i)));
      onTick(i);
      if (i == 1)
        onFinish();
    });
  }
}
