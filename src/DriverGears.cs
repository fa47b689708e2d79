/*
 * Spins three gear images from one shared value: the menu mask's fill while it is above zero,
 * otherwise the clock's progress, with the second gear turning the opposite way. Start zeroes the
 * mask so the gears begin on the clock.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DriverGears : MonoBehaviour {

  public RectTransform Gear1;
  public RectTransform Gear2;
  public RectTransform Gear3;

  public DriverClock ClockDriver;
  public DriverMenu MenuDriver;

  void Start() {
    MenuDriver.mask.fillAmount = 0;
  }

  void Update () {
    if (ClockDriver == null)
      return;
    if (MenuDriver.mask.fillAmount > 0) {
      // A fill of 0.25 turns the gears to -90, 90 and -90 degrees.
      if (Gear1 != null) Gear1.eulerAngles = new Vector3(Gear1.eulerAngles.x, Gear1.eulerAngles.y, -360 * MenuDriver.mask.fillAmount);
      if (Gear2 != null) Gear2.eulerAngles = new Vector3(Gear2.eulerAngles.x, Gear2.eulerAngles.y, 360 * MenuDriver.mask.fillAmount);
      if (Gear3 != null) Gear3.eulerAngles = new Vector3(Gear3.eulerAngles.x, Gear3.eulerAngles.y, -360 * MenuDriver.mask.fillAmount);
    } else {
      if (Gear1 != null) Gear1.eulerAngles = new Vector3(Gear1.eulerAngles.x, Gear1.eulerAngles.y, -360 * ClockDriver.progress);
      if (Gear2 != null) Gear2.eulerAngles = new Vector3(Gear2.eulerAngles.x, Gear2.eulerAngles.y, 360 * ClockDriver.progress);
      if (Gear3 != null) Gear3.eulerAngles = new Vector3(Gear3.eulerAngles.x, Gear3.eulerAngles.y, -360 * ClockDriver.progress);
    }


  }

}
