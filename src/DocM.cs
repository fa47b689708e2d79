/*
 * Replays one recorded path with a growing set of followers, each one loop behind the previous.
 * Followers come from a 100-object pool. TickTurn first adds any followers the elapsed turns call
 * for, then advances every follower. BuildFullPath turns the sparse waypoints, whose z value above
 * zero marks a teleport, into three index-aligned per-turn lists: position, orientation, and an
 * optional teleport target. Waypoints shorter than two entries leave a follower's lists as they
 * were.
 */
using System.Collections.Generic;
using System.Linq;
using A_Time_Paradox.Assets.Scripts;
using UnityEngine;

public class DocM : MonoBehaviour {

  public List<PathFollower> docs = new List<PathFollower>();
  private GameObjectArrayPool docMPool;
  public int turn = 0;

  public Data data = new Data(new List<Vector3>(), new List<Orientation>(), 0);

  [System.Serializable]
  public struct Data {
    public List<Vector3> path;
    public List<Orientation> orientations;
    public int offset;

    public Data(List<Vector3> path, List<Orientation> orientations, int offset) {
      this.path = path;
      this.orientations = orientations;
      this.offset = offset;
    }
  }

  void Awake() {
    // Preallocates 100 hidden entities. Past that, the pool instantiates extra objects that it
    // does not track.
    docMPool = new GameObjectArrayPool(AssetProvider.docMEntityPrefab, 100);
  }

  /// <summary>
  /// The teleport animation callback and the wall test are passed unchanged to every follower.
  /// </summary>
  public void TickTurn(int turnCount, int turnBeforeLoop, Transform parent, Vector3 positionOffset, System.Action<Vector3, Vector3, Transform> AnimateTP, PathFollower.IsHolomur IsHolomur) {
    createDocs(turnCount, turnBeforeLoop, parent, positionOffset);
    docs.ForEach(d => d.TickTurn(AnimateTP, IsHolomur));
  }

  public void UpdateOrientation() {
    docs.ForEach(d => d.UpdateOrientation());
  }

  public void createDocs(int turnCount, int turnBeforeLoop, Transform parent, Vector3 positionOffset) {

    // Add a new Path if necessary
    int desiredLoop = (data.offset + turnCount) / turnBeforeLoop + 1;
    // Integer division adds one follower per completed loop. For example, offset 0, turnBeforeLoop
    // 10 and turnCount 25 give 3 followers.
    while (docs.Count < desiredLoop) {
      var newDoc = docMPool.Spawn();
      newDoc.transform.position = new Vector3(-20, -20, 0);
      newDoc.transform.SetParent(parent);

      PathFollower pathfollower = newDoc.GetComponent<PathFollower>();

      pathfollower.teleportations = new List<Vector3?>();
      BuildFullPath(data, ref pathfollower.path, ref pathfollower.orientations, ref pathfollower.teleportations, positionOffset);

      // The first follower starts at turnCount + offset - 1. Each later one trails the last added
      // by one full loop, so turns -1, -11, -21 and so on.
      if (docs.Count == 0)
        pathfollower.turn = turnCount + data.offset - 1;
      else
        pathfollower.turn = docs.Last().turn - turnBeforeLoop;

      newDoc.SetActive(true);

      docs.Add(pathfollower);
      // Placed at the next turn's position so it appears where its following tick will move it.
      newDoc.transform.position = pathfollower.GetPosition(pathfollower.turn + 1);
      pathfollower.UpdateOrientation();

      DynamicLight2D.DynamicLight dynamicLight = newDoc.GetComponentsInChildren<DynamicLight2D.DynamicLight>().First();
      if (dynamicLight != null)
      {
        dynamicLight.Rebuild();
      }
    }
  }

  /// <summary>
  /// Each segment expands into round(distance) steps, at least one, linearly interpolated, and each
  /// step takes the orientation of the segment's start. The final waypoint is appended once at the
  /// end. For example, (0,0,0) → (3,0,0) gives positions 0, 1, 2 and then 3.
  /// </summary>
  public static void BuildFullPath(Data data, ref List<Vector3> finalPath, ref List<Orientation> orientations, ref List<Vector3?> teleportations, Vector3 positionOffset) {
    if (data.path.Count < 2)
      return;

    if (data.orientations.Count < 2)
      return;

    finalPath.Clear();
    orientations.Clear();
    teleportations.Clear();
    for (int i = 1; i < data.path.Count; i++) {
      // A distance of 2.4 gives 2 steps. A distance of 0.3 rounds to 0 and is raised to 1.
      int steps = (int)Mathf.Max(1, Mathf.Round(Vector3.Distance(data.path[i], data.path[i - 1])));

      for (int s = 0; s < steps; s++) {
        var state = data.path[i - 1].z;

        // A teleport waypoint adds one entry whose target is one unit in its facing direction,
        // then ends the segment by setting s to steps.
        if (state > 0) {
          finalPath.Add(data.path[i - 1] + positionOffset);
          orientations.Add(data.orientations[i - 1]);
          teleportations.Add(data.path[i - 1] + DocM.GetVec3FromOrientation(data.orientations[i - 1]) + positionOffset);
          s = steps;
        }
        else {
          finalPath.Add(Vector3.Lerp(data.path[i - 1], data.path[i], s * 1f / steps) + positionOffset);
          orientations.Add(data.orientations[i - 1]);
          teleportations.Add(null);
        }
      }

    }

    finalPath.Add(data.path[data.path.Count - 1] + positionOffset);
    orientations.Add(data.orientations[data.orientations.Count - 1]);
    teleportations.Add(null);
  }

  /// <summary>
  /// Any other orientation value maps to zero.
  /// </summary>
  public static Vector3 GetVec3FromOrientation(Orientation o) {
    switch (o) {
      case Orientation.DOWN:
      return Vector3.down;
      case Orientation.UP:
      return Vector3.up;
      case Orientation.LEFT:
      return Vector3.left;
      case Orientation.RIGHT:
      return Vector3.right;
    }

    return Vector3.zero;
  }
}
