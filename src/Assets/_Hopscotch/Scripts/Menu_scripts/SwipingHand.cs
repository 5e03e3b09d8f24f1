/*
 * Shows a hand that keeps sliding from one offset to another relative to the player. It subscribes
 * to Player's static events in Awake and then starts hidden. A spawn shows it, unless arcade mode
 * is past level zero, and a despawn or any input hides it. OnEnable places and tweens it, and the
 * tween's onComplete calls OnEnable again to loop.
 */
using UnityEngine;

public class SwipingHand : MonoBehaviour
{
    [SerializeField]
    private Vector3 relativeStartPosition;
    [SerializeField]
    private Vector3 relativeEndPosition;
    private Renderer _renderer;

    #region Unity
    private void Awake()
    {
        // These are subscribed in Awake, not OnEnable, so the handlers still fire while the object
        // is inactive. OnDestroy removes them.
        Player.OnPlayerDespawn += Hide;
        Player.OnPlayerSpawned += CheckSetActive;
        Player.OnPlayerReceivedInput += Hide;
        _renderer = GetComponent<Renderer>();
        gameObject.SetActive(false);
    }

    private void CheckSetActive(Player player)
    {
        if (UserDetails.ARCADEMODE && UserDetails.ArcadeLevel > 0)
            return;
        gameObject.SetActive(true);
    }

    private void Hide(Player player)
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        Go.killAllTweensWithTarget(transform);
    }

    private void OnDestroy()
    {
        Player.OnPlayerDespawn -= Hide;
        Player.OnPlayerSpawned -= CheckSetActive;
        Player.OnPlayerReceivedInput -= Hide;
    }

    private void OnEnable()
    {
        var controller = LevelController.Instance;
        if (controller == null || controller.Player == null)
        {
            gameObject.SetActive(false);
            return;
        }
        var playerPosition = controller.Player.transform.position;
        transform.position = playerPosition + relativeStartPosition;
        Go.to(transform, 1.5f,
            new GoTweenConfig()
                .position(playerPosition + relativeEndPosition)
                .setEaseType(GoEaseType.ExpoOut)
                .onComplete(tween => OnEnable()));
    }

    private void Update()
    {
        // The hand stays active but is only drawn during active play.
        _renderer.enabled = (MenuManager.Instance.MenuState == MenuManager.State.InGame_Active);
    }
    #endregion /Unity
}
