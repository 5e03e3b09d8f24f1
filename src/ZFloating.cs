/*
 * A floating text mesh for the main menu. It drifts to x = 3 and then sways between x = -1 and 1,
 * rising 1 unit on each leg. Over 15 s its colour fades to white at 0.33 alpha, and it then
 * destroys itself. It also destroys itself as soon as the menu leaves the main state.
 */
using UnityEngine;


public class ZFloating : MonoBehaviour
{
	private MenuManager Manager;

	private void Start()
	{
		// Needs a GameObject named "MenuManager" with a MenuManager component; Update reads it
		// every frame.
		Manager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		Go.to(transform, 1.75f, new GoTweenConfig().localPosition(new Vector3(3f, transform.localPosition.y + 1f, transform.localPosition.z), false).setEaseType(GoEaseType.QuadInOut).onComplete(delegate(AbstractGoTween tween) {
			this.MoveLeft(tween);
		}));
		Go.to(transform.GetComponent<tk2dTextMesh>(), 15f, new GoTweenConfig().colorProp("color", new Color(1f, 1f, 1f, 0.33f), false).setEaseType(GoEaseType.QuadInOut).onComplete(delegate(AbstractGoTween tween) {
			this.Destroy(tween);
		}));
	}

	/// <summary>
	/// MoveLeft and MoveRight start each other on completion, so the sway continues until the
	/// object's tweens are killed.
	/// </summary>
	public void MoveLeft(AbstractGoTween tween)
	{
		Go.to(transform, 2f, new GoTweenConfig().localPosition(new Vector3(-1f, transform.localPosition.y + 1f, transform.localPosition.z), false).setEaseType(GoEaseType.QuadInOut).onComplete(MoveRight));
	}

	public void MoveRight(AbstractGoTween tween)
	{
		Go.to(transform, 2f, new GoTweenConfig().localPosition(new Vector3(1f, transform.localPosition.y + 1f, transform.localPosition.z), false).setEaseType(GoEaseType.QuadInOut).onComplete(MoveLeft));
	}

	/// <summary>
	/// Killing the tweens first stops the sway chain from driving a destroyed transform.
	/// </summary>
	public void Destroy(AbstractGoTween tween)
	{
		Go.killAllTweensWithTarget(transform);
		Destroy(gameObject);
	}

	private void Update()
	{
		if (Manager.MenuState != MenuManager.State.Menu_Main) {
			Go.killAllTweensWithTarget(transform);
			Destroy(gameObject);
		}
	}
}
