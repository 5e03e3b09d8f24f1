/*
 * Runs the "continue?" countdown shown after the player fails. Show and Hide only toggle enabled,
 * so the real work happens in OnEnable and OnDisable. OnEnable picks the cost of the next continue
 * from a per-mode table, indexed by continuesUsed. If no continue is left, or the player can
 * neither pay coins nor watch an advert, it calls StartFailure at once; otherwise it slides the
 * panels in. While enabled, Update counts down in unscaled time and calls StartFailure when the
 * count runs out. A coin payment (PayCoins) or a finished rewarded video (OnRewardVideoComplete)
 * calls Continue, which revives the player and uses up one continue.
 */
using UnityEngine;

public class ContinueOverlay : MonoBehaviour {

	public bool IsShown { get; private set; }
	public tk2dTextMesh CountDownDisplay;
	public Collider ContinueCollider;
	public Collider AdCollider;

	[SerializeField] private GameManager gameManager;

	public GameObject ContinuePanel;
	public GameObject AdvertPanel;
	public GameObject CoinPanel;

	public tk2dTextMesh BannerText;
	public tk2dTextMesh ButtonText;

	/// <summary>
	/// Cost of each successive continue; the array length is the most continues allowed before
	/// continuesUsed resets. ArcadeContinueCosts plays the same role when UserDetails.ARCADEMODE is
	/// set.
	/// </summary>
	[SerializeField] private int[] ContinueCosts;
	[SerializeField] private int[] ArcadeContinueCosts;
	/// <summary>
	/// Index into the cost table; it is reset to 0 only on the main menu, overworld or
	/// level-complete states.
	/// </summary>
	private int continuesUsed;


	/// <summary>
	/// OnEnable resets this to 11; the display floors it, so the first number shown is 10.
	/// </summary>
	public float CountdownTimer = 11f;

	public void Hide()
	{
		if (!IsShown)
			return;

		IsShown = false;
		// Toggling enabled triggers OnDisable and OnEnable, which slide the panels and set up the
		// countdown.
		enabled = false;
	}

	public void Show()
	{
		if (IsShown)
			return;

		IsShown = true;
		enabled = true;
	}

	public void ShowAdvert() {
	    AdsHelper.ShowVideo(AdsHelper.ePlacement.Default);
	}

	public void PayCoins()
	{
		// Checked before indexing, so running out of continues is a silent no-op. For example,
		// with 3 costs and continuesUsed of 3, nothing happens.
		var canContinue = UserDetails.ARCADEMODE ? continuesUsed < ArcadeContinueCosts.Length : continuesUsed < ContinueCosts.Length ;
		if(!canContinue)
		{
			return;
		}
		var continueCost = UserDetails.ARCADEMODE ? ArcadeContinueCosts[continuesUsed] : ContinueCosts[continuesUsed] ;
		// If the player cannot afford it, the overlay simply stays up.
		if (continueCost <= UserDetails.playerdetails.Currency) {
			UserDetails.Instance.RemoveCoins(continueCost);
			Continue();
		}
	}

	void Continue()
	{
		// Incremented first, so the next OnEnable prices the following entry in the cost table.
		continuesUsed++;
		GameManager.Instance.sessionStats.ContinueTaken = true;
		MenuManager.Instance.MenuState = MenuManager.State.InGame_Active;
		gameManager.levelController.RespawnEnemies();
		gameManager.levelController.SpawnPlayer();
		gameManager.levelController.ClearPowerups();
		gameManager.levelController.SpawnPowerups();
		gameManager.levelTimer.OnPlayerRevives();
		AnalyticsHelper.Instance.Event("Continue_Advert");
	}

	void OnMenuStateChanged(MenuManager.State state)
	{
		switch(state)
		{
			case MenuManager.State.Menu_Main:
			case MenuManager.State.Overworld:
			case MenuManager.State.LevelComplete:
			continuesUsed = 0;
			break;
			default:
			break;
		}
		// Every state except InGame_Continue hides the overlay, including the InGame_Active state
		// that Continue sets.
		if (state != MenuManager.State.InGame_Continue)
			Hide();
	}

	void OnRewardVideoComplete(bool success)
	{
		// The state check keeps a rewarded video finished on another screen from reviving the
		// player here.
		if (MenuManager.Instance.MenuState == MenuManager.State.InGame_Continue && success)
			Continue();
	}

	void TweenUp(AbstractGoTween tween)
	{
	    // TweenUp and TweenDown start each other on completion, pulsing the scale between 0.8 and
	    // 1.25 with no end; only killAllTweensWithTarget in OnDisable stops the loop.
	    Go.to(CountDownDisplay.transform, 0.5f, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.CircInOut).onComplete(TweenDown));
	}

	void TweenDown(AbstractGoTween tween)
	{
	    Go.to(CountDownDisplay.transform, 0.5f, new GoTweenConfig().scale(0.8f).setEaseType(GoEaseType.CircInOut).onComplete(TweenUp));
	}

	void Awake()
	{
		MenuManager.OnMenuStateChanged += OnMenuStateChanged;
		AdsHelper.OnRewardVideoComplete += OnRewardVideoComplete;
	}

	void OnDestroy()
	{
		MenuManager.OnMenuStateChanged -= OnMenuStateChanged;
		AdsHelper.OnRewardVideoComplete -= OnRewardVideoComplete;
	}


	void Update()
	{
    	// The countdown freezes while an advert is on screen.
    	if (AdsHelper.IsAdShown)
    		return;
    	
		// It runs until the timer drops past -0.5, so "0" stays visible for a while. With no taps,
		// it fails about 11.5 seconds after opening.
		if (CountdownTimer > -0.5f) {
			CountdownTimer -= Time.unscaledDeltaTime;

			// Each new touch takes a second off the timer; the mouse is checked only when there
			// are no touches.
			if (Input.touchCount > 0)
			{
				for (int i = 0; i < Input.touches.Length; ++i)
				{
					if (Input.touches[i].phase == TouchPhase.Began)
					{
						CountdownTimer--;
					}
				}

			}
			else if (Input.GetMouseButtonDown(0))
			{
				CountdownTimer--;
			}

			// The text is no longer updated once the timer goes negative, so it stays at 0.
			if (CountdownTimer >= 0) {
				CountDownDisplay.text = Mathf.FloorToInt (CountdownTimer).ToString ();
			}
		} else {
			// This branch runs on every Update for as long as the component stays enabled.
			gameManager.StartFailure ();
			CountDownDisplay.gameObject.SetActive (false);
		}
	}

	void OnDisable()
	{
		// The colliders are turned off even when the object is inactive, so the buttons cannot be
		// pressed.
		ContinueCollider.enabled = false;
		AdCollider.enabled = false;

		if (!gameObject.activeInHierarchy)
			return;

		Go.killAllTweensWithTarget(CountDownDisplay.transform);
		Go.to(ContinuePanel.transform, 0.35f, new GoTweenConfig().position(new Vector3 (28f, ContinuePanel.transform.position.y, ContinuePanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));	

		// Panels still parked at -28 were never slid in; the -25 threshold makes sure only the
		// visible ones are slid out to 28.
		if(CoinPanel.transform.position.x > -25f)
		{
			Go.to(CoinPanel.transform, 0.45f, new GoTweenConfig().position(new Vector3 (28f, CoinPanel.transform.position.y, CoinPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));	
		}

		if(AdvertPanel.transform.position.x > -25f)
		{
			Go.to(AdvertPanel.transform, 0.55f, new GoTweenConfig().position(new Vector3 (28f, AdvertPanel.transform.position.y, AdvertPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		}
	}

	void OnEnable()
	{
		Debug.LogFormat("Continue.OnEnable: continuesUsed = {0}", continuesUsed);
		var continueAvailable = UserDetails.ARCADEMODE ? continuesUsed < ArcadeContinueCosts.Length : continuesUsed < ContinueCosts.Length ;
		// A cost of -1 marks "no continue left"; the early return below means it is never
		// displayed.
		var continueCost = !continueAvailable ? -1 : UserDetails.ARCADEMODE ? ArcadeContinueCosts[continuesUsed] : ContinueCosts[continuesUsed] ;
		var canAfford = continueAvailable && continueCost <= UserDetails.playerdetails.Currency;
		var advertAvailable = AdsHelper.IsAvailable(AdsHelper.ePlacement.Default);
		Debug.LogFormat("continueAvailable = {0}, continueCost = {3}, canAfford = {1}, advertAvailable = {2}", continueAvailable, canAfford, advertAvailable, continueCost);

		// Fails at once when continues are used up, or when the player can neither afford the cost
		// nor watch an advert.
		if (!continueAvailable || (!canAfford && !advertAvailable))
		{
			Debug.Log("Nope");
			GameManager.Instance.StartFailure();
			return;
		}

		UserDetails.PlayerMoved = false;
		gameManager.levelTimer.Stablise();
		ContinueCollider.enabled = true;
		AdCollider.enabled = true;

		CountDownDisplay.gameObject.SetActive(true);
		CountdownTimer = 11;

		ButtonText.text = continueCost.ToString();

		// All panels are parked off-screen at -28, then slid to 0 with staggered durations of 0.4,
		// 0.5 and 0.6 seconds. The coin and advert panels move only when that option is offered.
		ContinuePanel.transform.position = new Vector3 (-28f, ContinuePanel.transform.position.y, ContinuePanel.transform.position.z);
		AdvertPanel.transform.position = new Vector3 (-28f, AdvertPanel.transform.position.y, AdvertPanel.transform.position.z);
		CoinPanel.transform.position = new Vector3 (-28f, CoinPanel.transform.position.y, CoinPanel.transform.position.z);

		Go.to(ContinuePanel.transform, 0.4f, new GoTweenConfig().position(new Vector3 (0f, ContinuePanel.transform.position.y, ContinuePanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));	

		if (canAfford)
		{
			Go.to(CoinPanel.transform, 0.5f, new GoTweenConfig().position(new Vector3 (0f, CoinPanel.transform.position.y, CoinPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));			
		}
		if (advertAvailable)
		{
			Go.to(AdvertPanel.transform, 0.6f, new GoTweenConfig().position(new Vector3 (0f, AdvertPanel.transform.position.y, AdvertPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		}

		// Starts the endless scale pulse on the countdown text.
		TweenDown(null);
	}
}
