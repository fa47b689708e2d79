/*
 * Each frame, fits the camera, the canvas scale and chosen objects to the screen. Landscape uses
 * size 7 at height 0.7. Portrait widens the view to size 6/aspect and sets the height to 8 minus
 * that size. The canvas scale steps from 1 to 4 by the shorter screen side. Local scalers fit a
 * 450×800 reference area into the safe area.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CameraSizeFromRatio : MonoBehaviour {
    public CanvasScaler canvasScaler;
    public GameObject[] localScalers;

    private Camera _cam;

    void Start() {
        _cam = GetComponent<Camera>();
    }

    void LateUpdate() {
        // Falls back to the main camera when this object has no Camera component or Start has not
        // run yet.
        Camera cam = _cam == null ? Camera.main : _cam;

        cam.orthographicSize = 7;
        cam.transform.position = new Vector3(cam.transform.position.x, 0.7f, cam.transform.position.z);

        // if the camera's ratio is smaller than 1, then we are on VERTICAL format
        if (cam.aspect < 1) {
            // For example, an aspect of 0.5 gives size 12 and height -4, which keeps 6 world units
            // of half-width visible.
            cam.orthographicSize = 6 / cam.aspect;
            cam.transform.position = new Vector3(cam.transform.position.x, -cam.orthographicSize + 8, cam.transform.position.z);
        }

        // For example, a shorter side of 1080 falls in the 720 to 1279 band, giving factor 2.
        int minScreenSize = Math.Min(Screen.width, Screen.height);

        if (minScreenSize < 720) {
            canvasScaler.scaleFactor = 1;
        } else if (minScreenSize < 1280) {
            canvasScaler.scaleFactor = 2;
        } else if (minScreenSize < 2560) {
            canvasScaler.scaleFactor = 3;
        } else {
            canvasScaler.scaleFactor = 4;
        }

        foreach (GameObject go in localScalers) {
            if (go != null && go.activeInHierarchy) {
                // For example, a 1080×1920 safe area at factor 2 gives y = 1920/2/800 = 1.2 and x
                // = 1080/2/450 = 1.2. The smaller ratio is used for both axes, so the reference
                // area fits without distortion.
                float y = Screen.safeArea.height / canvasScaler.scaleFactor / 800f;
                float x = Screen.safeArea.width / canvasScaler.scaleFactor / 450f;
                y = Mathf.Min(y, x);
                go.transform.localScale = new Vector3(y, y, 1f);
            }
        }
    }
}
