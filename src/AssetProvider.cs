/*
 * Republishes assets assigned in the inspector through static fields, so code elsewhere, such as
 * the DocM pool or the dialog portraits, can reach them without holding a reference to this
 * component. Each underscored instance field mirrors the static field of the same name. Because
 * the component runs in edit mode, the copy happens in the editor as well as in play. If several
 * providers exist, the statics hold whichever one copied last.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[ExecuteInEditMode]
public class AssetProvider : MonoBehaviour
{
  public static TileBase[] tiles;
  public TileBase[] tiles_;

  public static Sprite[] docSprites;
  public Sprite[] docSprites_;

  public static Sprite[] doc2Sprites;
  public Sprite[] doc2Sprites_;

  public static Sprite[] echoSprites;
  public Sprite[] echoSprites_;

  public static GameObject startPrefab;
  public GameObject startPrefab_;
  public static GameObject endPrefab;
  public GameObject endPrefab_;
  public static GameObject collectiblePrefab;
  public GameObject collectiblePrefab_;
  public static GameObject docMPrefab;
  public GameObject docMPrefab_;
  public static GameObject docMEntityPrefab;
  public GameObject docMEntityPrefab_;
  public static GameObject heroPrefab;
  public GameObject heroPrefab_;
  public static GameObject speechPrefab;
  public GameObject speechPrefab_;
  public static GameObject doorTriggerPrefab;
  public GameObject doorTriggerPrefab_;
  public static GameObject molecularDisassemblerPrefab;
  public GameObject molecularDisassemblerPrefab_;
  public static GameObject tpVfPrefab;
  public GameObject tpVfPrefab_;
  public static GameObject runnerPrefab;
  public GameObject runnerPrefab_;

  void Awake()
  {
    // Copies at once, so the statics are filled before this object's first Update frame.
    Update();
  }

  /// <summary>
  /// Copying every frame picks up inspector changes made while the component is running.
  /// </summary>
  void Update()
  {
    tiles = tiles_;

    startPrefab = startPrefab_;
    endPrefab = endPrefab_;
    collectiblePrefab = collectiblePrefab_;
    docMPrefab = docMPrefab_;
    docMEntityPrefab = docMEntityPrefab_;
    runnerPrefab = runnerPrefab_;
    heroPrefab = heroPrefab_;
    speechPrefab = speechPrefab_;
    doorTriggerPrefab = doorTriggerPrefab_;
    molecularDisassemblerPrefab = molecularDisassemblerPrefab_;
    tpVfPrefab = tpVfPrefab_;

    docSprites = docSprites_;
    doc2Sprites = doc2Sprites_;
    echoSprites = echoSprites_;
  }
}
