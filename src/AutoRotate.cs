/*
 * Spins the object about the z axis by speed degrees per second.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
  public float speed = -0.004f;

  void Update()
  {
    transform.Rotate(0f, 0f, speed * Time.deltaTime);
  }
}
