/*
 * Shows a white wire box as an editor layout guide and removes itself as soon as play starts.
 */
using UnityEngine;

 public class ConstructionLineCube : MonoBehaviour {
    public Vector3 position = Vector3.zero;
    public Vector3 size = new Vector3(10f, 10f, 1f);

    void Start() {
        Destroy(gameObject);
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.white;
        // Draws at position in world coordinates, ignoring the object's own transform.
        Gizmos.DrawWireCube(position, size);
    }
 }
