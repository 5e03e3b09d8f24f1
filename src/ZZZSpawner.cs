/*
 * Creates a copy of ZObject at this position every 2.75 s of real time, ignoring Time.timeScale,
 * while the spawning flag stays set.
 */
using System.Collections;
using UnityEngine;


public class ZZZSpawner : MonoBehaviour
{
	private void OnEnable()
	{
		StartCoroutine(SpawnZ());
	}

	/// <summary>
	/// Restarts the loop only when it has stopped. A call while it is running changes nothing.
	/// </summary>
	public void ActivateSpawner()
	{
		
		if (!spawning)
		{
			StopAllCoroutines();
			StartCoroutine(SpawnZ());
		}

	}

	/// <summary>
	/// The loop ends after its current wait, so one more spawn can still happen.
	/// </summary>
	public void DeActivateSpawner()
	{
		spawning = false;
	}

    public IEnumerator SpawnZ()
    {        
		spawning = true;    	
        while (spawning)
        {
            yield return new WaitForSecondsRealtime(2.75f);
			Instantiate(ZObject, transform.position, Quaternion.identity);
        }
        yield return null;      
    }



    public GameObject ZObject;

	private bool spawning = true;
}
