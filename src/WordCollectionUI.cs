/*
 * Shows the letters collected in a level as a row of text slots that slide in and out and bounce,
 * using Go tweens. It is driven entirely by static events subscribed in Awake. Spawning letters
 * fills the slots with placeholders and shows the row. Each pickup redraws the collected word.
 * Collecting every letter runs two rounds of shuffled bounces and then resets the slots. Level
 * despawn and round end hide the row.
 */
using System.Linq;
using UnityEngine;

public class WordCollectionUI : MonoBehaviour
{
	[SerializeField]
	private float spacing;

	public const float transitionDuration = 0.4f;
	public const float transitionTimeOffset = 0.125f;
	public const float transitionOffset = 35f;

	public const float scaleDuration = 0.3f;
	public const float scaleDelay = 0.05f;
	public const float scaleSize = 2f;

	public const float successDuration = 0.25f;
	public const float successTimeOffset = 0.25f;
	public const float successSize = 2f;
	public const float normalSize = 1.5f;
	[SerializeField]
	private AudioClip letterRewardAudioClip;
	public bool IsShown {
		get;
		private set;
	}

	/// <summary>
	/// Slides every slot to +35 on x. The delays are counted from the last letter, so the rightmost
	/// slot leaves first.
	/// </summary>
	public void Hide()
	{
		if (!IsShown) {
			return;
		}
		IsShown = false;
		for (int i = 0; i < letters.Length; i++) {
			Transform letterTransform = letters[i].transform;
			Vector3 localPosition = letterTransform.localPosition;
			localPosition.x = transitionOffset;
			Go.killAllTweensWithTarget(letterTransform);

			Go.to(letterTransform, transitionDuration, new GoTweenConfig().localPosition(localPosition).setEaseType(GoEaseType.QuadOut).setDelay((this.letterOrder.Length - i - 1) * transitionTimeOffset));
		}
	}

	/// <summary>
	/// Snaps each used slot to -35 and tweens it to a row centred on 0. With 3 slots and spacing 10
	/// the targets are -10, 0 and 10. The delay (count - j - 1) * 0.125 s starts the last slot
	/// first.
	/// </summary>
	public void Show()
	{
		if (IsShown) {
			return;
		}
		IsShown = true;
		int count = Mathf.Min(letterOrder.Length, letters.Length);

		for (int j = 0; j < count; j++) {
			Transform letterTransform = letters[j].transform;
			Vector3 localPosition = letterTransform.localPosition;
			localPosition.x = -transitionOffset;
			letterTransform.localPosition = localPosition;

			localPosition.x = -((count - 1) / 2f) * spacing + spacing * j;

			// Killing earlier tweens stops a Hide still in progress from fighting this slide.
			Go.killAllTweensWithTarget(letterTransform);

			Go.to(letterTransform, transitionDuration, new GoTweenConfig().localPosition(localPosition).setEaseType(GoEaseType.QuadOut).setDelay((count - j - 1) * transitionTimeOffset));
		}
	}

	private void SetLetterMesh(tk2dTextMesh textMesh, char character)
	{
		textMesh.text = character.ToString();
	}

	/// <summary>
	/// Bounces the slots in random order, one every 0.25 s, with colour cycling on. After 0.25 s
	/// per slot, AnimateAgain repeats the bounce and then calls StopAnimation, which resets the
	/// slots.
	/// </summary>
	private void OnAllLettersCollected()
	{
		if (!IsShown)
			return;
		int[] shuffledIndices = new int[Mathf.Min(letterOrder.Length, letters.Length)];
		for (int i = 0; i < shuffledIndices.Length; i++) {
			shuffledIndices[i] = i;
		}
		HyperExtensions.Shuffle<int>(shuffledIndices);
		
		if (UserDetails.AudioOn && letterRewardAudioClip)
		{
			AudioSource.PlayClipAtPoint(letterRewardAudioClip, Vector3.zero);
		}
		
		for (int j = 0; j < shuffledIndices.Length; j++) {
			letters[shuffledIndices[j]].GetComponent<ColourCycle>().enabled = true;
			Transform letterTransform = letters[shuffledIndices[j]].transform;
			Go.to(letterTransform, successDuration, new GoTweenConfig().scale(successSize).setEaseType(GoEaseType.BackOut).setDelay(j * successTimeOffset).onComplete(delegate(AbstractGoTween tween) {
				Go.to(letterTransform, successDuration, new GoTweenConfig().scale(normalSize).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
			}));
		}
		
		Timer.In(successTimeOffset * shuffledIndices.Length, new Timer.Callback(AnimateAgain), null);
	}
	
	public void AnimateAgain()
	{
		int count = Mathf.Min(letterOrder.Length, letters.Length);
		var shuffledIndices = new int[count];
		for (int i = 0; i < shuffledIndices.Length; i++) {
			shuffledIndices[i] = i;
		}
		HyperExtensions.Shuffle<int>(shuffledIndices);
		for (int j = 0; j < count; j++) {
			Transform letterTransform = letters[shuffledIndices[j]].transform;
			Go.to(letterTransform, successDuration, new GoTweenConfig().scale(successSize).setEaseType(GoEaseType.BackOut).setDelay(j * successTimeOffset).onComplete(delegate(AbstractGoTween tween) {
				Go.to(letterTransform, successDuration, new GoTweenConfig().scale(normalSize).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
			}));
		}
		Timer.In(successTimeOffset * count, new Timer.Callback(StopAnimation), null);
	}
	
	/// <summary>
	/// Returns each used slot to the 1.5 rest scale, turns colour cycling off and sets it to white;
	/// the shuffle does not change the result.
	/// </summary>
	public void StopAnimation()
	{
		int count = Mathf.Min(letterOrder.Length, letters.Length);
		var shuffledIndices = new int[count];
		for (int i = 0; i < shuffledIndices.Length; i++) {
			shuffledIndices[i] = i;
		}
		HyperExtensions.Shuffle<int>(shuffledIndices);
		for (int j = 0; j < count; j++) {
			letters[shuffledIndices[j]].transform.localScale = new Vector3(normalSize, normalSize, normalSize);
			letters[shuffledIndices[j]].GetComponent<ColourCycle>().enabled = false;
			letters[shuffledIndices[j]].GetComponent<ColourCycle>().SetColourManually(Color.white);
		}
	}

	/// <summary>
	/// Slots beyond the spawned letter count are deactivated, and the active ones show '_' until
	/// collected.
	/// </summary>
	private void OnLettersSpawned(Letter[] lettersSpawned)
	{
		letterOrder = new Letter.eCharacter[lettersSpawned.Length];
		for (int i = 0; i < lettersSpawned.Length; i++) {
			letterOrder[i] = lettersSpawned[i].Character;
		}
		for (int j = 0; j < letters.Length; j++) {
			letters[j].gameObject.SetActive(j < letterOrder.Length);
			if (j < letterOrder.Length) {
				SetLetterMesh(letters[j], '_');
			}
		}
		Show();
	}

	/// <summary>
	/// The collected character is appended to the session word and the whole word is redrawn, with
	/// slot i showing character i. The word must therefore never be longer than the slot array.
	/// Every filled slot bounces to 2 and back to 1.5, not only the new one.
	/// </summary>
	private void OnLetterCollected(Letter letter)
	{
		gameManager.sessionStats.wordCollected += letter.Character;

		if (gameManager.sessionStats.wordCollected != null) {
			char[] word = gameManager.sessionStats.wordCollected.ToCharArray();

			for (int i = 0, n = word.Length; i < n; i++) {
				SetLetterMesh(letters[i], word[i]);
				Transform letterTransform = letters[i].transform;

				Go.to(letterTransform, scaleDuration, new GoTweenConfig().scale(scaleSize).setEaseType(GoEaseType.BackOut).onComplete(delegate(AbstractGoTween tween) {
					Go.to(letterTransform, scaleDuration, new GoTweenConfig().scale(normalSize).setEaseType(GoEaseType.BackOut).setDelay(scaleDelay));
				}));
			}
		}
	}

	/// <summary>
	/// Starting off to the left means the first Show slides the slots in from -35.
	/// </summary>
	private void Awake()
	{
		for (int i = 0; i < letters.Length; i++) {
			Transform letterTransform = letters[i].transform;
			Vector3 localPosition = letterTransform.localPosition;
			localPosition.x = -transitionOffset;
			letterTransform.localPosition = localPosition;
		}

		Letter.OnLetterCollected += OnLetterCollected;
		LevelController.OnLettersSpawned += OnLettersSpawned;
		LevelController.OnAllLettersCollected += OnAllLettersCollected;
		LevelController.OnLevelDespawning += this.Hide;
		GameManager.OnRoundEnd += this.Hide;
	}

	/// <summary>
	/// The events are static, so unsubscribing here keeps them from calling into a destroyed
	/// object. Killing the tweens stops them from driving the destroyed transforms.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < letters.Length; i++) {
			Go.killAllTweensWithTarget(letters[i].transform);
		}
		Letter.OnLetterCollected -= OnLetterCollected;
		LevelController.OnLettersSpawned -= OnLettersSpawned;
		LevelController.OnAllLettersCollected -= OnAllLettersCollected;
		LevelController.OnLevelDespawning -= this.Hide;
		GameManager.OnRoundEnd -= this.Hide;
	}

	[SerializeField]
	private GameManager gameManager;

	[SerializeField]
	private tk2dTextMesh[] letters;

	[SerializeField]
	private string[] letterMeshes;

	private Letter.eCharacter[] letterOrder;
}
