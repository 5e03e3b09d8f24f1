/*
 * Keeps a label showing whether analytics tracking consent is on or off, polling every frame and
 * rebuilding the text only when the value changes.
 */
using UnityEngine;

public class DataUsageLabel : MonoBehaviour 
{
	[SerializeField] private tk2dTextMesh _label;
	private bool _lastState;
	[SerializeField] private string _prefix = "Data Usage";
	[SerializeField] private string _onPostfix = "(On)";
	[SerializeField] private string _offPostfix = "(Off)";


	void Start ()
	{
		_lastState = AnalyticsHelper.Instance.HasTrackingConsent;
		MakeLabel();
	}

	void Update ()
	{
		if (_lastState != AnalyticsHelper.Instance.HasTrackingConsent)
		{
			// Because the state is a bool that differs from the current value, flipping it matches
			// the new consent.
			_lastState = !_lastState;
			MakeLabel();
		}
	}

	private void MakeLabel()
	{
		_label.text = string.Format("{0} {1}", _prefix, _lastState ? _onPostfix : _offPostfix);
	}
}
