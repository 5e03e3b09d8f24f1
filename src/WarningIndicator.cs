/*
 * Shows the arrow and exclamation renderers only while the scene's LevelTimer reports warning
 * time. Either renderer may be left unassigned.
 */
using UnityEngine;


public class WarningIndicator : MonoBehaviour
{
	public Renderer IndicationArrow;

	public Renderer ExclamationMark;

	public LevelTimer timer;

	public bool TutorialOnly;

	private void Update()
	{
		// Until a timer is found, the scene is searched every frame and both marks stay hidden.
		if (timer == null) {
			timer = FindObjectOfType<LevelTimer>();
			if (IndicationArrow != null) {
				IndicationArrow.enabled = false;
			}
			if (ExclamationMark != null) {
				ExclamationMark.enabled = false;
			}
		} else if (timer.InWarningTime()) {
			if (ExclamationMark != null) {
				ExclamationMark.enabled = true;
			}
			if (IndicationArrow != null) {
				IndicationArrow.enabled = true;
			}
		} else {
			if (IndicationArrow != null) {
				IndicationArrow.enabled = false;
			}
			if (ExclamationMark != null) {
				ExclamationMark.enabled = false;
			}
		}
	}
}
