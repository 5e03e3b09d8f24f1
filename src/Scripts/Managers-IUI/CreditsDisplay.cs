/*
 * Shows one of two credit pages, re-applying the choice every frame; ToggleDisplay flips between
 * them and enabling the component returns to page 1.
 */
using UnityEngine;

public class CreditsDisplay : MonoBehaviour {

	public GameObject display1;
	public GameObject display2;

	public int display = 1;

	private void OnEnable()
	{
		display = 1;
	}

	void Update () 
	{
		if (display == 1) {
			display1.SetActive (true);
			display2.SetActive (false);
		} 
		else {
			display1.SetActive (false);
			display2.SetActive (true);
		}
	}

	public void ToggleDisplay()
	{
		if (display==1) {
			// Any value other than 1 shows the second page.
			display = 2;
		} else {
			display = 1;
		}
	}
}
