/*
 * Hands out deactivated copies of one prefab that are created up front under a shared parent
 * object, and takes them back for reuse. Spawn takes free slots in first-in, first-out order from
 * a queue of array indices. Recycle finds a returned object's slot by reference and queues it
 * again. Only objects created in the constructor can be recycled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace A_Time_Paradox.Assets.Scripts {
  public class GameObjectArrayPool {
    private GameObject[] instances;
    private GameObject prefab;
    private Queue<int> available = new Queue<int>();
    private GameObject parent;

    public GameObjectArrayPool(GameObject prefab, int count) {
      this.prefab = prefab;
      instances = new GameObject[count];

      parent = new GameObject(prefab.name + "s");

      for (int i = 0; i < count; ++i) {
        instances[i] = UnityEngine.Object.Instantiate(prefab, parent.transform);
        instances[i].SetActive(false);
        available.Enqueue(i);
      }
    }

    public GameObject Spawn() {
      // When no slot is free, the index -1 makes the next line create a fresh instance under the
      // pool's parent. That instance is not stored in the array, so Recycle later throws for it.
      int i = available.Count > 0 ? available.Dequeue() : -1;
      GameObject go = i >= 0 && i < instances.Length ? instances[i] : UnityEngine.Object.Instantiate(prefab, parent.transform);
      go.SetActive(true);
      return go;
    }

    public void Recycle(GameObject go) {
      int i = Array.IndexOf(instances, go);
      if (i >= 0) {
        go.SetActive(false);
        // Reparents to the pool root, because a caller may have moved the object under some other
        // transform while it was in use.
        go.transform.SetParent(parent.transform);
        available.Enqueue(i);
      } else {
        throw new InvalidOperationException("Can't recycle a game object not own by this pool");
      }
    }
  }
}
