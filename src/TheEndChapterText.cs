/*
 * Shows the two texts of chapter "10" once the stream index has loaded. When asked, it fades the
 * screen to black over 0.6 seconds, swaps the chapter texts for the credits, and fades back in. A
 * separate call loads the level selector scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TheEndChapterText : MonoBehaviour {

    public DriverChapterText chapterTexts;
    public GameObject credits;
    public Image fader;

    public void ShowCredits() {
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut() {
        float durationInSec = 0.6f;
        fader.enabled = true;
        // Alpha rises with the time elapsed each frame, so at 0.3 seconds it is 0.5. The loop
        // stops once i passes 0.6, so the last alpha set can be slightly under 1.
        for (float i = 0; i <= durationInSec; i+= Time.deltaTime) {
            fader.color = new Color(0, 0, 0, i/ durationInSec);
            yield return null;
        }

        // The swap happens while the screen is black, so the change is hidden.
        chapterTexts.gameObject.SetActive(false);
        credits.gameObject.SetActive(true);

        for (float i = 0; i <= durationInSec; i += Time.deltaTime) {
            fader.color = new Color(0, 0, 0, 1- i / durationInSec);
            yield return null;
        }
        fader.enabled = false;


    }

    public void GotoMainMenu() {

        SceneManager.LoadScene("LevelSelector");
    }

    // Start is called before the first frame update
    void Start()
    {
        StreamData.GetIndex().Then(i => {
            var textes = StreamData.GetChapterTexts("10");
            if (textes.Length >= 2) {
                chapterTexts.Show(textes[0], textes[1], null);
            } else {
                // Start runs again a moment later and waits on GetIndex again, until chapter "10"
                // has at least two texts.
                AnimationHelper.Animations.setTimeout(this, Start, 100);
            }
        });
    }
}
