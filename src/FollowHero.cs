/*
 * Each physics step moves this object 30% of the way toward the target's x and y, keeping its own
 * z.
 */
using UnityEngine;

public class FollowHero : MonoBehaviour {

  public GameObject target;

  void Start () {

  }

  void FixedUpdate () {
    if (target != null) {
      transform.position = Vector3.Lerp(transform.position, new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z), .3f);
    }
  }

}
