/*
 * Runs a dialog panel. Show makes the panel and its cached images and texts fully opaque and
 * parses the subtext into speaker lines. Those lines fill the available line slots, each with a
 * display name, the text and a random portrait for that speaker. Clicking the button starts a
 * 0.8-second fade-out and runs the callback given to Show. The images and texts are looked up once
 * and reused by both the fade and Show.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DriverChapterText : MonoBehaviour {
  public Transform ChapterTextParent;
  public Text chapterTextText;
  public GameObject[] dialogLinesObjects;

  private Image[] images;
  private Text[] texts;
  public Button button;
  private Action onClose;

  public struct LineData {
    public string name;
    public string text;
  }

  void Start() {
    InitComponents();
    button.onClick.AddListener(OnButtonClick);
  }

  /// <summary>
  /// The callback runs right after the fade starts, so the panel is still open when it executes.
  /// </summary>
  private void OnButtonClick() {
    Hide();
    if (onClose != null) {
      onClose();
    }
  }

  void InitComponents() {
    // Looked up only on the first call, so components added to the panel later are never faded.
    images = images != null ? images : ChapterTextParent.GetComponentsInChildren<Image>();
    texts = texts != null ? texts : ChapterTextParent.GetComponentsInChildren<Text>();
  }

  private void EnableButton(string input) {
    if (input.Contains("@") && input.Contains(".")) {
      PlayerPrefs.SetString("email" + PlayerPrefs.GetInt("mailCount", 0), input);
      PlayerPrefs.SetInt("mailCount", PlayerPrefs.GetInt("mailCount", 0) + 1);
      PlayerPrefs.Save();
      foreach (Text t in texts) {
        t.gameObject.SetActive(true);
      }
    }
  }

  public void Show(string chapterText, string subtext, Action callback = null) {
    onClose = callback;
    ChapterTextParent.gameObject.SetActive(true);

    InitComponents();

    foreach (Image i in images) {
      i.color = new Color(i.color.r, i.color.g, i.color.b, 1.0f);
    }
    foreach (Text t in texts) {
      // Placeholder texts keep their own alpha when the panel is shown.
      if (t.name != "Placeholder") {
        t.color = new Color(t.color.r, t.color.g, t.color.b, 1.0f);
      }
    }

    // Blocks are separated by a blank line and split at the first colon. For example, "Doc:
    // Hi\n\nEcho: Yo" gives ("Doc", " Hi") and ("Echo", " Yo"). A block without a colon makes
    // Substring throw.
    LineData[] currentChapterText = subtext.Split(new string[] { "\n\n" }, StringSplitOptions.None).Select(line => {
      int splitIdx = line.IndexOf(":");
      return new LineData() { name = line.Substring(0, splitIdx), text = line.Substring(splitIdx + 1) };
    }).ToArray();

    // All slots are hidden first, so lines from an earlier Show don't remain. Parsed lines beyond
    // the slot count are dropped.
    for (var i = 0; i < dialogLinesObjects.Length; i++) {
      dialogLinesObjects[i].SetActive(false);
    }

    for (var i = 0; i < currentChapterText.Length && i < dialogLinesObjects.Length; i++) {
      dialogLinesObjects[i].SetActive(true);
      var obj = dialogLinesObjects[i].transform;
      LineData lineData = currentChapterText[i];
      obj.Find("Name").GetComponent<Text>().text = GetDisplayName(lineData.name);
      obj.Find("Text").GetComponent<Text>().text = lineData.text;
      obj.Find("Image").GetComponent<Image>().sprite = PickRandom(PickSpriteCollection(lineData.name));
    }

    // A null title keeps the previous one.
    if (chapterText != null) {
      chapterTextText.text = chapterText;
    }
  }

  /// <summary>
  /// "Echo" and "Doc2" have their own sprite sets. Any other name uses the doc set.
  /// </summary>
  private Sprite[] PickSpriteCollection(string name) {
    if (name == "Echo")
      return AssetProvider.echoSprites;
    if (name == "Doc2")
      return AssetProvider.doc2Sprites;
    return AssetProvider.docSprites;
  }

  /// <summary>
  /// Every speaker other than Echo, including Doc2, is shown as "Doc".
  /// </summary>
  private string GetDisplayName(string name) {
    if (name == "Echo")
      return "Echo";
    return "Doc";
  }

  Sprite PickRandom(Sprite[] sprites) {
    if (sprites.Length == 0)
      return null;
    // The integer Range excludes its upper bound, so every index is valid.
    return sprites[UnityEngine.Random.Range(0, sprites.Length)];
  }

  public void Hide() {
    StartCoroutine(FadeOut());
  }

  IEnumerator FadeOut() {
    float durationInSec = 0.8f;
    // Alpha follows 1 minus an eased ratio. The loop can stop just short of zero, and the
    // deactivation that follows hides the panel anyway.
    for (float i = 0; i <= durationInSec; i += Time.deltaTime) {
      foreach (Image img in images) {
        img.color = new Color(img.color.r, img.color.g, img.color.b, 1f - TweenCore.Easing.QuadInOut(i / durationInSec));
      }
      foreach (Text text in texts) {
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1f - TweenCore.Easing.QuadInOut(i / durationInSec));
      }
      yield return null;
    }

    ChapterTextParent.gameObject.SetActive(false);
  }

  /// <summary>
  /// Stays true during the fade, until the panel is deactivated.
  /// </summary>
  public bool IsOpen() {
    return ChapterTextParent.gameObject.activeSelf;
  }
}
