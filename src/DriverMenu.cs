/*
 * Runs the in-level menu: one button slides a line and fills a mask to open or close a panel, and
 * others toggle edit mode, load level selection, or log a failure and restart. Edit mode keeps a
 * requested flag and an effective flag that IsEditModeActive reports, and closing the panel clears
 * any request.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class DriverMenu : MonoBehaviour {

  public RectTransform hLine;
  public GameObject menuContent;
  public GameRules gameRules;

  public Button menuButton;
  public Button editMode;
  public Button gotoMenuButton;
  public Button retryButton;
  public Image mask;
  public Color normalColor;
  public Color activeColor;

  Text editModeText;
  Image[] editModeImages;
  bool editModeActive;
  bool editModeWanted;

  void Start() {
    menuButton.onClick.AddListener(ToggleMenu);
    editMode.onClick.AddListener(ToggleEditMode);
    gotoMenuButton.onClick.AddListener(GotoMenu);
    retryButton.onClick.AddListener(Retry);
    editModeText = editMode.transform.GetComponentInChildren<Text>();
    editModeImages = editMode.transform.GetComponentsInChildren<Image>();
  }

  void GotoMenu() {
    UnityEngine.SceneManagement.SceneManager.LoadScene("LevelSelector");
  }

  void Retry() {
    try {
    // Failure analytics are sent only when level data arrives, but the fade to restart runs either
    // way.
    StreamData.GetLevel(GameData.currentLevel, GameData.getCurrentMode()).Then(data => {
      if (data!=null) {
        string path = Analytics.serializePath(gameRules.path);
        // The last argument is a hand-built JSON object of numbered pairs, with the path cut to
        // 200 characters.
        Analytics.LevelFailed(
          data,
          GameData.restartCount,
          "{\"1\":[\"turnCount\", "+gameRules.TurnCount+"],\"2\":[\"duration\", "+Time.timeSinceLevelLoad+"],\"3\":[\"restartCount\", "+GameData.restartCount+"],\"4\":[\"path\", \""+path.Truncate(200)+"\"]}");
      }
      gameRules.FadeOut(GameData.restartLevel);
    });
    }
    catch (Exception e) {
      UnityEngine.Debug.LogException(e);
    }
  }

  void ToggleEditMode () {
    bool target = editModeWanted = !editModeWanted;
    // Turning on takes effect 200 ms later, presumably so the click that toggles it is not also
    // read as a placement, unless it was turned off again meanwhile; turning off is immediate.
    // The visuals switch at once either way.
    if (target) {
      AnimationHelper.Animations.setTimeout(this, () => {
        editModeActive = editModeWanted;
      }, 200);
    }
    else {
      editModeActive = false;
    }
    foreach (Image i in editModeImages) {
      i.color = target ? activeColor : normalColor;
    }
    editModeText.color = target ? activeColor : normalColor;
    editModeText.text = target ? StreamData.T("ui.validate") : StreamData.T("ui.place");
  }

  public bool IsMenuOpen () {
    // Stays true while the closing animation plays, since the panel is deactivated only when it
    // finishes.
    return menuContent.activeSelf;
  }

  public bool IsEditModeActive () {
    return editModeActive;
  }

  void ToggleMenu () {
    bool target = !menuContent.activeSelf;
    Vector3 previousPosition = hLine.position;
    if (target) { // open
      if (!menuContent.activeSelf)
        menuContent.SetActive(true);

      // Opening anchors the line to the top right and closing to the top center, and the saved
      // world position is restored so the line does not jump before sliding.
      hLine.anchorMax = new Vector2(1, 1);
      hLine.anchorMin = new Vector2(1, 1);
      hLine.position = previousPosition;
      StartCoroutine(MoveLineToTarget(new Vector2(368, -56), true));
      retryButton.gameObject.SetActive(false);
    } else {
      hLine.anchorMax = new Vector2(.5f, 1);
      hLine.anchorMin = new Vector2(.5f, 1);
      hLine.position = previousPosition;
      StartCoroutine(MoveLineToTarget(new Vector2(568, -56), false));
      retryButton.gameObject.SetActive(true);
    }
  }

  private IEnumerator<object> MoveLineToTarget(Vector3 target, bool open) {
    Vector3 initialPos = hLine.anchoredPosition;
    float durationInSec = 0.4f; // sec
    for (float i = 0f; i <= durationInSec; i += Time.deltaTime) {
      // The line moves during half of the 0.4 s: the first half when opening, the second when
      // closing. At i = 0.1 the eased input is 0.5 when opening and 0 when closing.
      hLine.anchoredPosition = Vector3.Lerp(initialPos, target, TweenCore.Easing.QuadInOut(Mathf.Clamp01(i*2/durationInSec - (open ? 0f : 1f))));
      if (open) {
        mask.fillAmount = TweenCore.Easing.QuadIn(i / durationInSec);
      } else {
        mask.fillAmount = 1-TweenCore.Easing.QuadOut(i / durationInSec);
      }
      yield return -1;
    }
    // Snaps to the end state, because the loop can stop short of the full duration.
    mask.fillAmount = open ? 1 : 0;
    hLine.anchoredPosition = target;
    if (!open) {
      menuContent.SetActive(false);
      // Toggling here flips the pending request back off.
      if (editModeWanted) {
        ToggleEditMode();
      }
    }
  }
}
