/*
 * Jitters the object every frame by up to ±0.05 on x and y, leaving z unchanged.
 */
using UnityEngine;

public class RandomMove : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {
        transform.position =
            new Vector3(
                transform.position.x+(Random.value-0.5f)*0.1f,
                transform.position.y + (Random.value - 0.5f) * 0.1f,
                transform.position.z);
    }
}
