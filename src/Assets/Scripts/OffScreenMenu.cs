/*
 * Slides up to five menu elements between their placed positions and an off-screen offset, one
 * after another, and turns a cog to match. Initialize runs lazily on the first open or close. It
 * records each element's placed position, then moves the element off by menuOffScreenOffset so the
 * menu starts hidden. ToggleMenu picks OpenMenu or CloseMenu from isOpen. Both share a cooldown on
 * lastOpenedTimer, which Update advances, and both schedule one Timer callback per element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OffScreenMenu : MonoBehaviour
{
	/// <summary>
	/// isOpen changes only when an open or close gets past the cooldown, so a toggle pressed too
	/// soon leaves it as it was.
	/// </summary>
	private bool isOpen;

	public float menuOpenTime = 0.5f;

	private const float individualElementDelay = 0.1f;

	/// <summary>
	/// Starts large so the first open or close is not held back by the cooldown.
	/// </summary>
	private float lastOpenedTimer = 99.9f;

	public GameObject SpinningCog;

	public List<Transform> menuElements = new List<Transform>();

	private List<tk2dSprite> menuElementSprites = new List<tk2dSprite>();

	/// <summary>
	/// Index i here, in menuElementsOffPositions and in menuElements all refer to the same element;
	/// both position lists are filled only in Initialize.
	/// </summary>
	private List<Vector3> menuElementsOnPositions = new List<Vector3>();

	private List<Vector3> menuElementsOffPositions = new List<Vector3>();

	public Vector3 menuOffScreenOffset = new Vector3(5f, 0f);

	private bool initialized;

	private void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		// Each element needs its own TweenIn and TweenOut method and only five of each exist, so a
		// sixth element would have no callback to schedule.
		if (menuElements.Count > 5)
		{
			throw new UnityException("OffScreenMenu.cs only supports 5 menu entries");
		}
		foreach (Transform menuElement in menuElements)
		{
			menuElementSprites.Add(menuElement.GetComponent<tk2dSprite>());
			menuElementsOnPositions.Add(menuElement.localPosition);
			// Translate moves the element relative to its own axes; the local position read back
			// afterwards becomes its off-screen target.
			menuElement.Translate(menuOffScreenOffset);
			menuElementsOffPositions.Add(menuElement.localPosition);
		}
	}

	private void Update()
	{
		// Unscaled time keeps the cooldown counting even while Time.timeScale is zero.
		lastOpenedTimer += Time.unscaledDeltaTime;
	}

	public void ToggleMenu()
	{
		if (!isOpen)
		{
			OpenMenu();
		}
		else
		{
			CloseMenu();
		}
	}

	private void OpenMenu()
	{
		Initialize();
		// Waits until the previous stagger has finished: with five elements and menuOpenTime 0.5,
		// the gate is 0.5 + 0.1 × 5 = 1.0 seconds since the last open or close.
		if (!(lastOpenedTimer > menuOpenTime + individualElementDelay * menuElements.Count))
		{
			return;
		}
		lastOpenedTimer = 0f;
		isOpen = true;
		// Element i starts after 0.1 × i, so the first slides in at once and the fifth after 0.4.
		for (int i = 0; i < menuElements.Count; i++)
		{
			if (i == 0)
			{
				Timer.In(individualElementDelay * i, TweenInElement1, null);
			}
			if (i == 1)
			{
				Timer.In(individualElementDelay * i, TweenInElement2, null);
			}
			if (i == 2)
			{
				Timer.In(individualElementDelay * i, TweenInElement3, null);
			}
			if (i == 3)
			{
				Timer.In(individualElementDelay * i, TweenInElement4, null);
			}
			if (i == 4)
			{
				Timer.In(individualElementDelay * i, TweenInElement5, null);
			}
		}
		RotateRight();
	}

	public void CloseMenu()
	{
		Initialize();
		if (!(lastOpenedTimer > menuOpenTime + individualElementDelay * menuElements.Count))
		{
			return;
		}
		lastOpenedTimer = 0f;
		isOpen = false;
		// Delays run in reverse of opening: with five elements, element 0 leaves after 0.5 and
		// element 4 after 0.1.
		for (int i = 0; i < menuElements.Count; i++)
		{
			if (i == 0)
			{
				Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement1, null);
			}
			if (i == 1)
			{
				Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement2, null);
			}
			if (i == 2)
			{
				Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement3, null);
			}
			if (i == 3)
			{
				Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement4, null);
			}
			if (i == 4)
			{
				Timer.In(individualElementDelay * menuElements.Count - individualElementDelay * i, TweenOutElement5, null);
			}
		}
		RotateLeft();
	}

	private void RotateLeft()
	{
		Go.to(SpinningCog.transform, 0.5f, new GoTweenConfig().eulerAngles(new Vector3(0f, 0f, 0f), false).setEaseType(GoEaseType.QuadOut));
	}

	private void RotateRight()
	{
		// Opening turns the cog to 180 degrees about z over half a second and RotateLeft turns it
		// back to 0, so the cog's angle follows isOpen.
		Go.to(SpinningCog.transform, 0.5f, new GoTweenConfig().eulerAngles(new Vector3(0f, 0f, 180f), false).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenInElement1()
	{
		// Each TweenIn and TweenOut method is a parameterless Timer callback bound to one fixed
		// index, moving that element to its stored on or off position over menuOpenTime.
		Go.to(menuElements[0].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[0]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenInElement2()
	{
		Go.to(menuElements[1].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[1]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenInElement3()
	{
		Go.to(menuElements[2].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[2]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenInElement4()
	{
		Go.to(menuElements[3].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[3]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenInElement5()
	{
		Go.to(menuElements[4].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOnPositions[4]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenOutElement1()
	{
		Go.to(menuElements[0].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[0]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenOutElement2()
	{
		Go.to(menuElements[1].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[1]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenOutElement3()
	{
		Go.to(menuElements[2].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[2]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenOutElement4()
	{
		Go.to(menuElements[3].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[3]).setEaseType(GoEaseType.QuadOut));
	}

	private void TweenOutElement5()
	{
		Go.to(menuElements[4].transform, menuOpenTime, new GoTweenConfig().localPosition(menuElementsOffPositions[4]).setEaseType(GoEaseType.QuadOut));
	}
}
