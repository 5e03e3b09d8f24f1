/*
 * Steps every child tk2dSprite through four sprite names numbered from cloudType, waiting
 * cycleSpeed seconds between steps. It repeats the four steps while continueCloudCycle or
 * bonusLevel is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudSpriteController : MonoBehaviour
{
	private tk2dSprite[] Clouds {
		get
		{
			// Children are found only on first access, so sprites added later are not included.
			return _clouds ?? (_clouds = GetComponentsInChildren<tk2dSprite>());
		}
	}

	bool continueCloudCycle   = false;
	bool bonusLevel   = false;
	Coroutine cycleCoroutine        = null;

	string cloudType                = "cloud";
	float cycleSpeed                = 1.0f;
	tk2dSprite[] _clouds;

	IEnumerator CloudColourCycle()
	{
		do
		{
			// The flag is cleared at the start of each pass, so something must set it again during
			// the pass to get another round.
			continueCloudCycle = false;

			// COLOURS 1-4
			for(int i = 0; i < 4; ++i)
			{
				// For example, the default "cloud" gives cloud1 through cloud4.
				string cloudSpriteName = string.Format("{0}{1}", cloudType, i+1);
				foreach(var cloud in Clouds)
					cloud.SetSprite(cloudSpriteName);

				yield return new WaitForSeconds(cycleSpeed);
			}
		}
		while(continueCloudCycle || bonusLevel);
	}

	void StopCycle()
	{
		// Clears bonusLevel, so a restarted cycle runs once unless bonus mode is set again.
		bonusLevel = false;
		if(cycleCoroutine != null)
		{
			StopCoroutine(cycleCoroutine);
			cycleCoroutine = null;
		}
	}

	public void StartCycle(float speed)
	{
		// do nothing
	}

	public void StartContinuousCycle(float speed = 1.0f)
	{
		// do nothing
	}

	public void SetToNormal()
	{
		// do nothing
	}

	public void StartBonusCycle()
	{
		// do nothing
	}

	public void ChangeClouds(string newCloudType = "cloud")
	{
		// do nothing
	}
}
