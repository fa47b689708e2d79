/*
 * Turns a level between a Unity Tilemap scene object and a serializable LevelData. fromMap reads
 * the tiles and the tagged direct children into the data, and updateMap rebuilds a map from that
 * data, moving every position through a matrix. JsonHelper wraps arrays in an object with a data
 * field, because JsonUtility cannot read or write a top-level array. The static helpers derive
 * chapter, level and id from asset paths and rotate orientations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Text.RegularExpressions;

public class JsonHelper
{
    public static T[] getJsonArray<T>(string json)
    {
        try
        {
            // The JSON must be an object holding a "data" array; on a parse exception the error is
            // logged and null is returned.
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.data;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        return null;
    }
    public static string arrayToJson<T>(T[] array, bool prettyPrint = true)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.data = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }
    [Serializable]
    class Wrapper<T>
    {
        public T[] data;
    }
}

[Serializable]
public class LevelData {
  public int version = 1;
  public string chapter;
  public string level;
  public int bestScore;
  [EnumFlags]
  public DesignTags designTags;
  public BoundsInt bounds;
  public string[] tileTypes;
  public Vector3 start;
  public Vector3 end;
  /// <summary>
  /// There is one entry per cell of bounds, in GetTilesBlock order: an index into tileTypes, or -1
  /// for an empty cell.
  /// </summary>
  public int[] tiles;
  public List<Vector3> collectibles;
  public List<Door> doors;
  public List<MDContainer> molecularDisassemblers;
  public DocM.Data docM;

  /// <summary>
  /// These two are not written to JSON; fromMap fills id from the asset path.
  /// </summary>
  [NonSerialized]
  public string path;
  [NonSerialized]
  public string id;

  public override string ToString() {
    return "LevelData<" + version + ">@" + path + ";tiles:" + tiles;
  }

  public static LevelData fromMap(GameObject map, string assetPath) {
    Tilemap tilemap = map.GetComponent<Tilemap>();
    // Compressing shrinks cellBounds to the occupied cells, so bounds and the tile block hold no
    // empty border.
    tilemap.CompressBounds();

    LevelData data = new LevelData();
    data.version = 1;
    data.bounds = tilemap.cellBounds;
    TileBase[] tilesData = tilemap.GetTilesBlock(tilemap.cellBounds);

    // Tile names are deduplicated, so two tile assets with the same name share one index. For
    // example, with tileTypes [grass, wall], the block [grass, empty, wall, grass] becomes tiles
    // [0, -1, 1, 0].
    data.tileTypes = tilesData.Select(tile => tile == null ? null : tile.name).Distinct().Where(t => t != null).ToArray();
    var dic = new Dictionary<string, int>();
    for (int i = 0; i < data.tileTypes.Length; i++) {
      dic.Add(data.tileTypes[i], i);
    }
    data.tiles = tilesData.Select(tile => tile == null ? -1 : dic[tile.name]).ToArray();

    data.collectibles = new List<Vector3>();
    data.doors = new List<Door>();
    data.molecularDisassemblers = new List<MDContainer>();
    // Only direct children are read, and they are sorted by tag. A later Start, End or DocM child
    // overwrites an earlier one, and children with other tags are ignored.
    foreach (Transform child in map.transform) {
      if (child.tag == "Start") {
        data.start = child.position;
      } else if (child.tag == "End") {
        data.end = child.position;
      } else if (child.tag == "Collectible") {
        data.collectibles.Add(child.position);
      } else if (child.tag == "Door") {
        // A Door child must hold its trigger at child index 0 and the door at index 1.
        data.doors.Add(new Door() {
          trigger = child.GetChild(0).position,
          door = child.GetChild(1).position
        });
      } else if (child.tag == "DocM") {
        data.docM = child.GetComponent<DocM>().data;
      } else if (child.tag == "MolecularDisassembler") {
        var mdData = new MDContainer();
        // Each MolecularDisassembler group keeps the positions of its own children, in child
        // order.
        mdData.list = child.Cast<Transform>().Select(md => md.position).ToList();
        data.molecularDisassemblers.Add(mdData);
      }
    }
    data.id = LevelData.AssetPathToId(assetPath);
    return data;
  }

  public static void updateMap(LevelData data, GameObject map, Matrix4x4 matrix) {
    Tilemap tilemap = map.GetComponent<Tilemap>();
    tilemap.ClearAllTiles();
    // The children are copied to a list first, so destroying them does not change the transform
    // while it is being iterated.
    List<Transform> existingChildren = map.transform.Cast<Transform>().ToList();
    foreach (var child in existingChildren) {
      GameObject.DestroyImmediate(child.gameObject);
    }

    // DocM is built only when both the prefab and the data's path exist, and its path points go
    // through the same matrix as everything else.
    if (AssetProvider.docMPrefab != null && data.docM.path != null) {
      GameObject docM = GameObject.Instantiate(AssetProvider.docMPrefab, map.transform);
      docM.name = docM.name.Replace("(Clone)", string.Empty);
      docM.transform.position = matrix.MultiplyPoint3x4(docM.transform.position);
      var component = docM.GetComponent<DocM>();
      component.data = data.docM;
      component.data.path = data.docM.path.Select(pos => matrix.MultiplyPoint3x4(pos)).ToList();
      // Any non-identity matrix applies exactly one Rotate quarter turn to each orientation,
      // whatever rotation the matrix actually holds.
      component.data.orientations = data.docM.orientations.Select(o => matrix.isIdentity ? o : Rotate(o)).ToList();
    }

    if (AssetProvider.startPrefab != null) {
      GameObject start = GameObject.Instantiate(AssetProvider.startPrefab, map.transform);
      start.name = start.name.Replace("(Clone)", string.Empty);
      start.transform.position = matrix.MultiplyPoint3x4(data.start);
    }

    if (AssetProvider.endPrefab != null) {
      GameObject end = GameObject.Instantiate(AssetProvider.endPrefab, map.transform);
      end.name = end.name.Replace("(Clone)", string.Empty);
      end.transform.position = matrix.MultiplyPoint3x4(data.end);
    }

    if (AssetProvider.collectiblePrefab != null) {
      // Each instance is activated explicitly after it is positioned, and the same pattern is used
      // for doors below.
      data.collectibles.ForEach((position) => {
        GameObject collectible = GameObject.Instantiate(AssetProvider.collectiblePrefab, map.transform);
        collectible.name = collectible.name.Replace("(Clone)", string.Empty);
        collectible.transform.position = matrix.MultiplyPoint3x4(position);
        collectible.SetActive(true);
      });
    }

    if (AssetProvider.doorTriggerPrefab != null) {
      data.doors.ForEach((doorData) => {
        GameObject door = GameObject.Instantiate(AssetProvider.doorTriggerPrefab, map.transform);
        door.name = door.name.Replace("(Clone)", string.Empty);
        door.transform.GetChild(0).position = matrix.MultiplyPoint3x4(doorData.trigger);
        door.transform.GetChild(1).position = matrix.MultiplyPoint3x4(doorData.door);
        door.SetActive(true);
      });
    }

    if (AssetProvider.molecularDisassemblerPrefab != null) {
      data.molecularDisassemblers.ForEach(mdList => {
        var md = GameObject.Instantiate(AssetProvider.molecularDisassemblerPrefab, map.transform);
        md.name = md.name.Replace("(Clone)", string.Empty);
        for (var i = 0; i < mdList.list.Count; i++) {
          var position = mdList.list[i];
          Transform point;
          // If the prefab has fewer points than the list, child 0 is cloned for the extra ones.
          // Prefab children beyond the list's length keep their prefab positions.
          if (md.transform.childCount <= i) {
            point = GameObject.Instantiate(md.transform.GetChild(0), md.transform);
          } else {
            point = md.transform.GetChild(i);
          }
          point.position = matrix.MultiplyPoint3x4(position);
        }
      });
    }

    // Each stored name is resolved with First against AssetProvider.tiles, so a name with no
    // matching tile throws.
    var tileTypes = data.tileTypes.Select(tileName => AssetProvider.tiles.First(t => t.name == tileName)).ToArray();
    var tilesToBeSet = data.tiles.Select(tileId => tileId == -1 ? null : tileTypes[tileId]);
    // Each cell is shifted to its centre before the transform and floored afterwards. With a
    // matrix mapping (x,y) to (-y,x), cell (2,3) has centre (2.5,3.5), which maps to (-3.5,2.5)
    // and floors to (-4,2).
    var positions = ToIEnumerable(data.bounds.allPositionsWithin).Select(
        pos => Vector3Int.FloorToInt(matrix.MultiplyPoint3x4(new Vector3(0.5f,0.5f,0f) + pos))).ToArray();
    tilemap.SetTiles(positions, tilesToBeSet.ToArray());
  }

  public struct ChapterAndLevel {
    public string chapter;
    public string level;
  }

  /// <summary>
  /// The pattern matches letters, a slash, digits (the chapter), an underscore, letters, then a
  /// digit and more characters up to the last dot (the level), ignoring case. For example,
  /// "levels/02_level05.json" gives chapter "02" and level "05". If nothing matches, the result is
  /// null.
  /// </summary>
  public static ChapterAndLevel? guessChapterAndLevel(string path) {
    string pathPattern = "[a-z]+/([0-9]+)_[a-zA-Z]+([0-9].+)\\.";
    var match = Regex.Match(path, pathPattern, RegexOptions.IgnoreCase);
    if (match.Success) {
      return new ChapterAndLevel() {
        chapter = match.Groups[1].Value,
        level = match.Groups[2].Value
      };
    }
    return null;
  }

  public static string AssetPathToId(string path) {
    // For example, "Assets/StreamingAssets/Levels/01_Level01.json" becomes "levels.01_level01".
    return path.Replace("Assets/StreamingAssets/", string.Empty).Replace(".json", string.Empty).Replace("/", ".").ToLower();
  }

  /// <summary>
  /// This walks the enumerator lazily and consumes it, so the result can be enumerated only once.
  /// </summary>
  public static IEnumerable<T> ToIEnumerable<T>(IEnumerator<T> enumerator) {
    while (enumerator.MoveNext()) {
      yield return enumerator.Current;
    }
  }

  /// <summary>
  /// Each call turns a quarter step counterclockwise: UP goes to LEFT, LEFT to DOWN, DOWN to RIGHT
  /// and RIGHT to UP. Any other value comes back unchanged.
  /// </summary>
  public static Orientation Rotate(Orientation o) {
    if (o == Orientation.UP) {
      return Orientation.LEFT;
    } else if (o == Orientation.LEFT) {
      return Orientation.DOWN;
    } else if (o == Orientation.DOWN) {
      return Orientation.RIGHT;
    } else if (o == Orientation.RIGHT) {
      return Orientation.UP;
    }
    return o;
  }
}
