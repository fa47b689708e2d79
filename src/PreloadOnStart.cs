/*
 * Loads the stream index. On failure it logs the error and opens LevelSelector. On success it also
 * fires the StoreListener event once that instance is ready.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class PreloadOnStart : MonoBehaviour
{

	void Start()
	{
		StreamData.GetIndex().Catch((Exception e) =>
		{
			Debug.LogError("Init error " + e.Message);
			SceneManager.LoadScene("LevelSelector");
		}).Done((StreamDataIndex index) =>
		{
			StoreListener.instance.Done(instance =>
			{
				EventManager<StoreListener>.TriggerEvent(instance);
			});
			SceneManager.LoadScene("LevelSelector");
		});
	}
}
