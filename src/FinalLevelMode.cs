/*
 * On the configured final level, lowers a shader value on the tilemap decorations over time and
 * triggers collectibles one at a time from the highest down.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NaughtyAttributes;
using System;
using RSG;

public class FinalLevelMode : MonoBehaviour {

  public string finalLevelId;
  public Tilemap tilemap;
  public RawImage pause;

  public float progress = 0;

  private float PROGRESS_0P = 5;
  public float progressRatio = 0.2f;

  private Material animatedDecorations;
  private int collectedCount = 0;

  void Start() {
    StreamData.GetLevel(GameData.currentLevel, GameData.getCurrentMode()).Then(level => {
      // Other levels disable the component, and Update's null check covers frames before the data
      // arrives.
      if (level.id != finalLevelId) {
        this.enabled = false;
      } else {
        animatedDecorations = tilemap.GetComponent<TilemapRenderer>().material;
        animatedDecorations.SetFloat("_AnimateOnlyOverY", PROGRESS_0P);
      }
    });
  }

  void Update() {
    if (animatedDecorations != null && !pause.enabled) {
      var collectibles = GameObject.FindGameObjectsWithTag("Collectible").Where(c => c.gameObject.activeSelf).ToList();
      // The comparison rounds the height difference, so collectibles within half a unit sort as
      // equal.
      collectibles.Sort((c1, c2) => Mathf.RoundToInt(c2.transform.position.y-c1.transform.position.y));
      progress += Time.deltaTime*progressRatio;
      animatedDecorations.SetFloat("_AnimateOnlyOverY", PROGRESS_0P - progress);
      // With progressRatio 0.2, progress passes 1 after about 5 s and triggers the topmost
      // collectible, then one more every 5 s.
      if (progress > collectedCount+1 && collectibles.Count > 0) {
        collectedCount ++;
        collectibles.First().GetComponent<TriggerScript>().DoTrigger();
      }
    }
  }



}
