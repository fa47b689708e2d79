/*
 * Positions and tints a five-part virtual joystick according to the menu's edit mode. While edit
 * mode is on, the joystick follows the first touch and its anchored position is saved to GameData
 * when that touch ends. While edit mode is off, it snaps back to the saved anchored position every
 * frame, and its screen position is recorded for InputStaticScreenPosition. Highlight and
 * HideControllers change only the five images, never the joystick's position.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickUpdater : MonoBehaviour
{
  public GameObject virtualJoystick;
  public Move move;
  public DriverMenu menuDriver;

  public Image topVisual;
  public Image leftVisual;
  public Image bottomVisual;
  public Image rightVisual;
  public Image insideVisual;

  private Vector2 inputStaticPosition;
  private Camera cam;

  public Sprite joystickIddleSprite;
  public Sprite joystickActiveSprite;
  public Sprite insideIddleSprite;
  public Sprite insideActiveSprite;

  /// <summary>
  /// The stored Vector2 comes back with z 0, and it only changes on frames where edit mode is off.
  /// </summary>
  public Vector3 InputStaticScreenPosition { get { return inputStaticPosition; } }

  void Start() {
    // The camera is looked up by tag once, and Update depends on it for both screen-to-world and
    // world-to-screen conversions.
    cam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
  }

  void OnDestroy() {
  }

  void Update() {
    if (menuDriver.IsEditModeActive())
    {
    // Only topVisual is checked, on the rule that all five parts always share one tint, so the
    // colors are assigned once per mode change instead of every frame.
    if (topVisual.color != menuDriver.activeColor) {
      topVisual.color = menuDriver.activeColor;
      leftVisual.color = menuDriver.activeColor;
      bottomVisual.color = menuDriver.activeColor;
      rightVisual.color = menuDriver.activeColor;
      insideVisual.color = menuDriver.activeColor;
    }
      if (Input.touchCount > 0) {
        Touch t = Input.touches[0];
        // Touches that GameData.tapInMenu places in the menu leave the joystick where it is, but
        // their end still saves the current position.
        if (!GameData.tapInMenu(t.position)) {
          Vector3 worldPosition = cam.ScreenToWorldPoint(t.position);
          // The joystick keeps its own z, so only x and y follow the finger.
          virtualJoystick.transform.position = new Vector3(worldPosition.x, worldPosition.y, virtualJoystick.transform.position.z);
        }
        if (t.phase == TouchPhase.Ended) {
          RectTransform rt = virtualJoystick.transform as RectTransform;

          // Saving only when the touch ends makes the last dragged spot the rest position that the
          // non-edit branch reads back.
          GameData.inputStaticAnchoredPosition = rt.anchoredPosition;
        }
      }

    }
    else
    {
      if (topVisual.color != menuDriver.normalColor) {
        topVisual.color = menuDriver.normalColor;
        leftVisual.color = menuDriver.normalColor;
        bottomVisual.color = menuDriver.normalColor;
        rightVisual.color = menuDriver.normalColor;
        insideVisual.color = menuDriver.normalColor;
      }

      RectTransform rt = virtualJoystick.transform as RectTransform;
      // The position is restored from GameData every frame, so it always matches the saved value
      // once edit mode ends.
      rt.anchoredPosition = GameData.inputStaticAnchoredPosition;

      // z is dropped, leaving the joystick centre in screen pixels.
      Vector3 pos = cam.WorldToScreenPoint(rt.position);
      inputStaticPosition = new Vector2(pos.x, pos.y);
    }
  }

  public void Highlight(Orientation? orientation) {
    // Every part is reset to idle first, so at most one part is active; a null orientation leaves
    // all five idle.
    topVisual.sprite = joystickIddleSprite;
    leftVisual.sprite = joystickIddleSprite;
    bottomVisual.sprite = joystickIddleSprite;
    rightVisual.sprite = joystickIddleSprite;
    insideVisual.sprite = insideIddleSprite;

    if (!orientation.HasValue) {
      return;
    }

    switch (orientation.Value) {
      case Orientation.UP: topVisual.sprite = joystickActiveSprite; break;
      case Orientation.DOWN: bottomVisual.sprite = joystickActiveSprite; break;
      case Orientation.LEFT: leftVisual.sprite = joystickActiveSprite; break;
      case Orientation.RIGHT: rightVisual.sprite = joystickActiveSprite; break;
      // NONE lights the centre part rather than a direction.
      case Orientation.NONE: insideVisual.sprite = insideActiveSprite; break;
    }
  }

  /// <summary>
  /// Only the five images are hidden, while the virtualJoystick object itself stays active.
  /// </summary>
  public void HideControllers() {
    topVisual.gameObject.SetActive(false);
    leftVisual.gameObject.SetActive(false);
    bottomVisual.gameObject.SetActive(false);
    rightVisual.gameObject.SetActive(false);
    insideVisual.gameObject.SetActive(false);
  }
}
