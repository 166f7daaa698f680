/*
 * Delays the tweens on its GameObject by a random or preset time: doDelay pauses them, waits delay
 * seconds and then resumes them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RandomDOTweenStart : MonoBehaviour 
{
	public int maxDelayMS = 1000;
	public float delay = -1;
	
	void Awake()
	{
		if (delay < 0)
		{
			// This int overload of Random.Range excludes its maximum, so with 1000 the delay falls
			// between 0 and 0.999 s.
			delay = Random.Range(0, maxDelayMS) / 1000.0f;
		}
	}

	public void doDelay()
	{
		StartCoroutine(doTweenDelay());
	}
	
	//Start a tween with a random delay
	private IEnumerator doTweenDelay()
	{
		DOTween.Pause(gameObject);

		yield return new WaitForSeconds(delay);

		DOTween.Play(gameObject);
		
		yield break;
	}
}
