/*
 * Shows the level's best score next to the player's turn count, colouring the text by comparison
 * once the level is won. Level data is fetched asynchronously. A refresh is skipped while the
 * level and the count are unchanged and the level is not won.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriverBestScore : MonoBehaviour {
  /// <summary>
  /// A -2 start value matches no real level or count, so the first frame always refreshes.
  /// </summary>
  private int displayedLevel = -2;
  private int turnCount = -2;
  public Text text;
  public GameRules gameRules;

  public Color beatenColor;
  public Color unbeatenColor;

  void Update() {
    if (displayedLevel == GameData.currentLevel && gameRules.TurnCount == turnCount && !gameRules.IsWon)
      return;

    StreamData.GetLevel(GameData.currentLevel, GameData.getCurrentMode()).Then((LevelData data) => {
      if (data == null)
        return;

      string scoreText = string.Empty;
      // The lower of the stored score and the live count is what gets displayed. The early return
      // compares this minimum, not the raw count.
      turnCount = Mathf.Min(GameData.getScore(GameData.getCurrentMode(), GameData.currentLevel), gameRules.TurnCount);
      try {
        // {0} is replaced by the best score and {1} by the turn count. A failing translation
        // leaves the text empty.
        scoreText += StreamData.T("ui.score").Replace("{0}", data.bestScore.ToString()).Replace("{1}", turnCount.ToString());
      } catch (System.Exception) { }

      text.text = scoreText;

      displayedLevel = GameData.currentLevel;

      if (gameRules.IsWon) {
        // A count at or below the best score uses the beaten colour, otherwise the unbeaten
        // colour. The colour is assigned only when it differs.
        if (turnCount <= data.bestScore && text.color != beatenColor) {
          text.color = beatenColor;
        } else if (turnCount > data.bestScore && text.color != unbeatenColor) {
          text.color = unbeatenColor;
        }
      }
    }).Catch(Debug.LogError);
  }
}
