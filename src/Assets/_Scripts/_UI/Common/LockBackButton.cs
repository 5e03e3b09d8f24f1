/*
 * Whenever the menu enters the Overworld state, disables and greys a back button, then restores it
 * after a set number of seconds in a coroutine.
 */
using UnityEngine;
using System.Collections;

public class LockBackButton : MonoBehaviour
{
	[SerializeField]
	private float	_time;
	[SerializeField]
	private tk2dUIItem	_uiItem;
	[SerializeField]
	private tk2dBaseSprite	_baseSprite;
	[SerializeField]
	private tk2dBaseSprite	_iconSprite;
	
	private Color	_baseColor;
	private Color	_iconColor;
	
	Coroutine	_lockRoutine;
	
	void Start()
	{
		MenuManager.OnMenuStateChanged += OnMenuStateChanged;
		
		_baseColor = _baseSprite.color;
		_iconColor = _iconSprite.color;
	}
	
	void OnDestroy()
	{
		MenuManager.OnMenuStateChanged -= OnMenuStateChanged;
	}
	
	void SetLocked(bool locked)
	{
		_uiItem.enabled			= !locked;
		_baseSprite.color		= (locked ? Color.grey : _baseColor);
	}
	
	/// <summary>
	/// Any earlier countdown is stopped first, so only one runs at a time.
	/// </summary>
	void OnMenuStateChanged(MenuManager.State state)
	{
		if (_lockRoutine != null) {
			StopCoroutine(_lockRoutine);
		}
		
		if (state == MenuManager.State.Overworld) {
			SetLocked(true);
			
			_lockRoutine = StartCoroutine(LockCountdown(_time));
		}
	}
	
	IEnumerator LockCountdown(float time)
	{
		while (time > 0f) {
			// Unscaled time keeps the countdown running while the time scale is zero.
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		
		SetLocked(false);
		
		_lockRoutine = null;
		
		yield return null;
	}
}
