/*
 * Controls the Recorder on this camera from the keypad: plus sets it up and starts recording,
 * minus saves, and its callbacks record saving state, progress and the saved path. Update forces
 * the camera's orthographic size and aspect every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Moments;

[AddComponentMenu("")]
[ExecuteInEditMode]
[RequireComponent(typeof(Recorder))]
public class DriverMoment : MonoBehaviour {

  Recorder m_Recorder;
  float m_Progress;
  bool m_IsSaving;

    public float orthographicSize = 5.2f;
    public float aspect = 1;
    string m_LastFile = string.Empty;

  void Start () {
    m_Recorder = GetComponent<Recorder>();
    m_Recorder.OnPreProcessingDone = OnProcessingDone;
    m_Recorder.OnFileSaveProgress = OnFileSaveProgress;
    m_Recorder.OnFileSaved = OnFileSaved;

  }
  void OnProcessingDone () {
    m_IsSaving = true;
  }

  void OnFileSaveProgress (int id, float percent) {
    // The reported value is stored scaled by 100.
    m_Progress = percent * 100f;
  }

  void OnFileSaved (int id , string filepath) {
    m_LastFile = filepath;
    m_IsSaving = false;
  }

  void OnDestroy () {
  }

  void Update () {
    GetComponent<Camera>().orthographicSize = orthographicSize;
    GetComponent<Camera>().aspect = aspect;
    if(Input.GetKeyDown(KeyCode.KeypadPlus)) {
      m_Recorder.Setup(false, 320, 320, 30, 3,0, 100);
      m_Recorder.Record();
    }
    if(Input.GetKeyDown(KeyCode.KeypadMinus)) {
      m_Recorder.Save();
      // Progress is reset as the save begins.
      m_Progress = 0f;
    }
  }

}
