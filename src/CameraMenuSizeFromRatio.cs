using UnityEngine;

[ExecuteInEditMode]
public class CameraMenuSizeFromRatio : MonoBehaviour {
  private Camera thisCamera;

  void Awake() {
    thisCamera = GetComponent<Camera>();
  }

  void LateUpdate() {
    // Reset every frame so leaving portrait returns to the landscape size.
    thisCamera.orthographicSize = 9;
    // if the camera's ratio is smaller than 1, then we are on VERTICAL format
    if (thisCamera.aspect < 1) {
      thisCamera.orthographicSize = 10;
    }
  }
}
