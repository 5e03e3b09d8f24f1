using System.Collections;
using UnityEngine;


public class ZZZSpawner : MonoBehaviour
{
	private void OnEnable()
	{
		StartCoroutine(SpawnZ());
	}

	public void ActivateSpawner()
	{
		
		if (!Spawn)
		{
			StopAllCoroutines();
			StartCoroutine(SpawnZ());
		}

	}

	public void DeActivateSpawner()
	{
		Spawn = false;
	}

    public IEnumerator SpawnZ()
    {        
		Spawn = true;    	
        while (Spawn)
        {
            yield return new WaitForSecondsRealtime(2.75f);
			Instantiate(ZObject, transform.position, Quaternion.identity);
        }
        yield return null;      
    }



    public GameObject ZObject;

	private bool Spawn = true;
}
