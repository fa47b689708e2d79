/*
 * Raises OnDoubleTap when two presses on this collider come within 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnMouseDownHandler : MonoBehaviour {

  public UnityEvent OnDoubleTap;
  private float timeTap = 0;

  void Start() {
    // Global physics setting that lets trigger colliders receive OnMouseDown.
    Physics.queriesHitTriggers = true;
  }

  void OnMouseDown() {
    if (Time.time - timeTap < 0.2f)
      TriggerDoubleTap();

    // Updated on every press, so a third quick press fires the event again.
    timeTap = Time.time;

  }

  public void TriggerDoubleTap() {
    OnDoubleTap.Invoke();
  }
}
