/*
 * Opens LevelSelector as soon as GameData.AnyKeyToContinue returns true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class pressKeyToContinue : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{
		if (GameData.AnyKeyToContinue())
			SceneManager.LoadScene("LevelSelector");
	}
}
