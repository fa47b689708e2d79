/*
 * Rocks the clicked object briefly and counts clicks across all instances; the fifth click erases
 * all PlayerPrefs or raises the story best level to 26.
 */
using TweenCore;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickShake : MonoBehaviour, IPointerClickHandler
{

	public static int count = 0;

	public void OnPointerClick (PointerEventData eventData)
	{
		AnimationHelper.Animations.AnimateOverTime01 (this, 0.4f, i => {
			var shake = Tweens.Shake(i) - 0.5f;
			transform.rotation = Quaternion.Euler(0f, 0f, shake * 15f);
		});

		count++;

		if (count == 5) {

			if (GameData.getBestLevel ("story") >= 26) {
				PlayerPrefs.DeleteAll ();
			} else {
				
				// Time to UNLOCK SUPER MEGA SECRET BONUS CHALLENGE LEVEL !!!
				GameData.saveBestLevel("story", 26);
			}

		}

	}
}
