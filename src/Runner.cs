/*
 * Returns the shared Runner, looked up in this order: the cached instance, then the scene object
 * named "Runner", then a new copy of the prefab. The result is cached for later calls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Runner : MonoBehaviour
{
    private static Runner instance = null;

    public static Runner GetInstance()
    {
        if (instance != null)
        {
            return instance;
        }
        var runner = GameObject.Find("Runner");
        if (runner != null)
        {
            instance = runner.GetComponent<Runner>();
            return instance;
        }
        GameObject go = Instantiate(AssetProvider.runnerPrefab);
        instance = go.GetComponent<Runner>();
        return instance;
    }
}
