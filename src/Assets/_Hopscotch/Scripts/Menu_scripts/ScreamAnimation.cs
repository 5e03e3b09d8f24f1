/*
 * Switches every active character in Characters to its scream animation and skips inactive ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreamAnimation : MonoBehaviour
{
    public List<GameObject> Characters = new List<GameObject>(); 
    public void TriggerScreamAnim()
    {
        for(int i = 0; i < Characters.Count; i++)
        {
            if(Characters[i].activeSelf)
            Characters[i].GetComponent<MenuCharacter>().ChangeToScreamAnim();
        }
    }
}
