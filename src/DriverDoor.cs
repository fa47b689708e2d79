/*
 * Shows a trigger and door pair through two animated sprites: TriggerDoor picks opening, stuck or
 * closing, switches the door's collider at once and applies colors and animation after a timer.
 * isOpen and isFreezingSomeone read state back from the door's current animation name.
 */
using UnityEngine;
using UnityEngine.UI;
using RSG;

public class DriverDoor : MonoBehaviour {

  public Color triggerActivatedColor;
  Color triggerDisabledColor;
  SelfAnimated triggerAnim;
  SpriteRenderer triggerSpriteRenderer;
  SelfAnimated doorAnim;
  SpriteRenderer doorSpriteRenderer;

  public GameObject trigger;
  public GameObject door;

  public bool isOpen {
    get {
      return doorAnim.currentAnimation == "opening";
    }
  }

  public bool isFreezingSomeone {
    get {
      return doorAnim.currentAnimation == "stuck";
    }
  }

  Collider2D doorCollider;

  void Awake () {
    triggerAnim = trigger.GetComponent<SelfAnimated>();
    doorAnim = door.GetComponent<SelfAnimated>();
    doorCollider = door.GetComponent<Collider2D>();
    triggerAnim.Play("default");
    doorAnim.Play("default");
    doorSpriteRenderer = door.GetComponent<SpriteRenderer>();
    triggerSpriteRenderer = trigger.GetComponent<SpriteRenderer>();
    // The trigger's starting color becomes the inactive color that the stuck and closing cases
    // restore.
    triggerDisabledColor = triggerSpriteRenderer.color;
  }

  public void TriggerDoor(bool activating, bool someoneIsStuck=false) {
    if (activating) {
      AnimationHelper.Animations.setTimeout(this, () => {
        triggerSpriteRenderer.color = triggerActivatedColor;
        doorSpriteRenderer.color = triggerActivatedColor;
        doorAnim.PlayOnce("opening", 0.25f);
      }, 220);
      // The collider is disabled immediately, before the delayed visuals, so the way opens within
      // this call.
      doorCollider.enabled = false;
    }
    else if (someoneIsStuck) {
      AnimationHelper.Animations.setTimeout(this, () => {
        triggerSpriteRenderer.color = triggerDisabledColor;
        doorSpriteRenderer.color = triggerDisabledColor;
        doorAnim.PlayOnce("stuck", 0.4f);
      }, 100);
    }
    else {
      AnimationHelper.Animations.setTimeout(this, () => {
        triggerSpriteRenderer.color = triggerDisabledColor;
        doorSpriteRenderer.color = triggerDisabledColor;
        // When the closing animation's promise resolves, the door returns to its default
        // animation, and a rejection is logged.
        doorAnim.PlayOnce("closing", 0.25f)
          .Then(() =>
        {
          doorAnim.Play("default", 0.5f);
        })
        .Catch(Debug.LogError);
      }, 220);
      doorCollider.enabled = true;
    }
  }

  void Update () {
  }

}
