/*
 * Holds serialized names for the current level and language, together with their lists.
 */
using UnityEngine;

public class MapLevelData : MonoBehaviour
{
  [SerializeField]
  public string currentLevel;

  [SerializeField]
  public string[] levelList;

  [SerializeField]
  public string currentLang;

  [SerializeField]
  public string[] langList;
}
