using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public static class GameData
{

    public static int currentLevel = -1;
    public static int restartCount = 0;

    public static bool stepByStepMode = true;

    public static void saveScore(string mode, int level, int score)
    {
        PlayerPrefs.SetInt("score" + mode + level.ToString(), score);

    }
    public static int getScore(string mode, int level)
    {
        return PlayerPrefs.GetInt("score" + mode + level.ToString(), 9999);
    }     
    public static int getBestLevel(string mode)
    {
        return PlayerPrefs.GetInt("bestLevel" + mode, 0);
    }

    public static void saveBestLevel(string mode, int level)
    {
        if (level <= getBestLevel(mode))
        {
            return;
        }
        PlayerPrefs.SetInt("bestLevel" + mode, level);
        PlayerPrefs.Save();
    }

    public static string getCurrentMode()
    {
        return PlayerPrefs.GetString("currentMode", "story");
    }

    public static void saveCurrentMode(string value)
    {
        PlayerPrefs.SetString("currentMode", value);
        PlayerPrefs.Save();
    }

    public static void saveGamePurchased(bool value)
    {
        PlayerPrefs.SetInt("purchased", value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static int getTurnCount()
    {
        return PlayerPrefs.GetInt("globalTurnCount", 0);
    }

    public static void incrementTurnCount(int turn)
    {
        PlayerPrefs.SetInt("globalTurnCount", PlayerPrefs.GetInt("globalTurnCount") + turn);
        PlayerPrefs.Save();
    }

    public static bool isGamePurchased()
    {
        return true;
    }

    public static Vector2 inputStaticVerticalAnchoredPosition
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat("inputStaticVerticalAnchoredPositionX", 0), PlayerPrefs.GetFloat("inputStaticVerticalAnchoredPositionY", 150));
        }
        set
        {
            PlayerPrefs.SetFloat("inputStaticVerticalAnchoredPositionX", value.x);
            PlayerPrefs.SetFloat("inputStaticVerticalAnchoredPositionY", value.y);
            PlayerPrefs.Save();
        }
    }

    public static Vector2 inputStaticHorizontalAnchoredPosition
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat("inputStaticHorizontalAnchoredPositionX", 265), PlayerPrefs.GetFloat("inputStaticHorizontalAnchoredPositionY", 150));
        }
        set
        {
            PlayerPrefs.SetFloat("inputStaticHorizontalAnchoredPositionX", value.x);
            PlayerPrefs.SetFloat("inputStaticHorizontalAnchoredPositionY", value.y);
            PlayerPrefs.Save();
        }
    }

    public static Vector2 inputStaticAnchoredPosition
    {
        get
        {
            return UnityEngine.Camera.main.aspect < 1 ? inputStaticVerticalAnchoredPosition : inputStaticHorizontalAnchoredPosition;
        }
        set
        {
            if (UnityEngine.Camera.main.aspect < 1)
            {
                inputStaticVerticalAnchoredPosition = value;
            }
            else
            {
                inputStaticHorizontalAnchoredPosition = value;
            }
        }
    }

    public static void gotoNextLevel()
    {
        StreamData.GetIndex().Then(index =>
        {
            string currentMode = getCurrentMode();
            string[] levels = StreamData.getModeLevels(index.levels, currentMode);
            if (levels == null || levels.Length == 0)
            {
                Application.Quit();
                return;
            }

            currentLevel++;
            saveBestLevel(currentMode, currentLevel);

            if (currentLevel > levels.Length)
            {
                currentLevel = 0;
            }

            if (currentLevel >= levels.Length && currentMode == "story")
            {
                try
                {
                    Analytics.GameOver();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                SceneManager.LoadScene("TheEnd");
            }
            else if (currentLevel >= levels.Length && currentMode == "demo")
            {
                SceneManager.LoadScene("TheEndDemo");
            }
            else if (currentLevel >= levels.Length)
            {
                try
                {
                    Analytics.BackToMenu();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                SceneManager.LoadScene("LevelSelector");
            }
            else
            {
                StreamData.loadLevel(levels[currentLevel]).Then(data =>
                {
                    try
                    {
                        Analytics.LevelStart(data);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    restartCount = 0;
                    SceneManager.LoadScene("Game");
                }).Catch(Debug.LogError);
            }
        }).Catch(Debug.LogError);
    }

    internal static void restartLevel()
    {
        restartCount++;
        SceneManager.LoadScene(SceneManager.GetActiveScene().path);
    }

    public static bool AnyKeyToContinue()
    {
        return Input.GetMouseButtonUp(0) ||
                          Input.GetButtonUp("Submit1") ||
                          Input.GetButtonUp("Cancel1") ||
                          Input.GetButtonUp("Horizontal1") ||
                          Input.GetButtonUp("Vertical1");
    }

    public static bool tapInMenu(Vector2 touchPos)
    {
        return UnityEngine.Camera.main.ScreenToWorldPoint(touchPos).y > UnityEngine.Camera.main.transform.position.y + UnityEngine.Camera.main.orthographicSize - 2.5f;
    }
}
