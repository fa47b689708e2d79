/*
 * Watches GameData.currentLevel each frame, and when it changes, loads that level's data
 * asynchronously through StreamData.GetLevel. When the data arrives, it writes the localized
 * chapter and level label, then picks one path: the chapter intro, a pre-start screen on the first
 * level, a payment screen, or starting at once. Every path that lets play begin ends in
 * StartLevel, which re-enables Move and chooses a tip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class LevelTextUpdateWorkflow : MonoBehaviour
{

    public Text textLevel;
    public Move move;
    public DriverChapterText chapterText;
    public DriverTipsText tipsText;

    public GameObject beforeWeStart;
    public Button beforeWeStartButton;

    public GameObject purchaseScreen;
    public Text purchaseErrorText;
    public Button purchaseButton;
    public Button toMenuButton;


    public int LEVEL4_ID = 26;
    /// <summary>
    /// Starting at -2 makes the first Update start a load, unless currentLevel is also -2.
    /// </summary>
    private int displayedLevel = -2;

    void Update()
    {
        if (displayedLevel == GameData.currentLevel) {
            return;
        }
        // Set before the load, so a load that takes several frames is not started again.
        displayedLevel = GameData.currentLevel;

        StreamData.GetLevel(GameData.currentLevel, GameData.getCurrentMode()).Then(data => {
            // If the data is null, the label is left as it was and Move is not touched.
            if (data == null) {
                return;
            }

            textLevel.text = string.Empty;
            try {
                // int.Parse drops leading zeros, so chapter "03" shows as 3. A chapter that will
                // not parse, or a failing lookup, skips only this line of the label.
                textLevel.text += StreamData.T("ui.chapter").Replace("{0}", int.Parse(data.chapter).ToString()) + "\n";
            } catch (Exception) { }
            try {
                textLevel.text += StreamData.T("ui.level").Replace("{0}", data.level);
            } catch (Exception) { }

            // Payment is asked for only when the game is not purchased and currentLevel is at or
            // above LEVEL4_ID.
            bool shouldAskForPayment = !GameData.isGamePurchased() && !(GameData.currentLevel < LEVEL4_ID);
            // The chapter intro only shows on a level "01" when the level has not been restarted,
            // and only when the chapter has its title and intro.
            bool shouldShowChapterText = chapterText != null && data.level == "01" && GameData.restartCount == 0 && StreamData.GetChapterTexts(data.chapter).Length >= 2;
            // The pre-start screen is reserved for chapter "01", level "01" of an unpurchased
            // game.
            bool shouldPrepareForPayment = !GameData.isGamePurchased() && data.chapter == "01" && data.level == "01";

            if (shouldShowChapterText) {
                string[] texts = StreamData.GetChapterTexts(data.chapter);
                if (texts.Length >= 2) {
                    // Move stays disabled until StartLevel runs, so while the payment screen is up
                    // after the intro, no play is possible.
                    move.enabled = false;
                    chapterText.Show(texts[0], texts[1], () => {
                        // Once the intro closes, the pre-start screen takes precedence over the
                        // payment screen.
                        if (shouldPrepareForPayment) {
                            beforeWeStart.SetActive(true);
                            beforeWeStartButton.onClick.AddListener(() => {
                                beforeWeStart.SetActive(false);
                                StartLevel(data);
                            });
                        } else if (shouldAskForPayment) {
                            ShowPaymentScreen(data);
                        } else {
                            StartLevel(data);
                        }
                    });
                }
            } else if (shouldAskForPayment) {
                ShowPaymentScreen(data);
            } else {
                StartLevel(data);
            }
        }).Catch(Debug.LogError);
    }

    private void ShowPaymentScreen(LevelData data) {
            purchaseScreen.SetActive(true);
            // The menu button leaves for the level selector, and the level starts only after
            // DoPurchase reports no error.
            toMenuButton.onClick.AddListener(() => {
                SceneManager.LoadScene("LevelSelector");
            });
            purchaseButton.onClick.AddListener(() => {
                purchaseErrorText.text = StreamData.T("ui.inprogress");
                if (!StoreListener.isInitialized()) {
                    purchaseErrorText.text = StreamData.T("ui.storeNotInitialized");
                }
                StoreListener.DoPurchase((err) => {
                    if (err == null) {
                        purchaseScreen.SetActive(false);
                        StartLevel(data);
                    } else {
                        // On failure the screen stays open, and the error message fills the {0}
                        // slot of the localized text.
                        purchaseErrorText.text = StreamData.T("ui.error").Replace("{0}", err.Message);
                    }
                });
            });
    }

    /// <summary>
    /// Every path that lets play begin comes through here, whether after the intro, after a
    /// purchase, or directly.
    /// </summary>
    private void StartLevel(LevelData data)
    {
        move.enabled = true;

        if (tipsText != null) {
            tipsText.ChooseTip(data.chapter, data.level);
        }
    }
}
