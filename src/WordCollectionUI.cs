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

	public void Hide()
	{
		if (!IsShown) {
			return;
		}
		IsShown = false;
		for (int i = 0; i < letters.Length; i++) {
			Transform transform = letters[i].transform;
			Vector3 localPosition = transform.localPosition;
			localPosition.x = 35f;
			Go.killAllTweensWithTarget(transform);

			Go.to(transform, 0.4f, new GoTweenConfig().localPosition(localPosition).setEaseType(GoEaseType.QuadOut).setDelay((float)(this.letterOrder.Length - i - 1) * 0.125f));
		}
	}

	public void Show()
	{
		if (IsShown) {
			return;
		}
		IsShown = true;
		int num = Mathf.Min(letterOrder.Length, letters.Length);

		for (int j = 0; j < num; j++) {
			Transform transform = letters[j].transform;
			Vector3 localPosition = transform.localPosition;
			localPosition.x = -35f;
			transform.localPosition = localPosition;

			localPosition.x = -((float)(num - 1) / 2f) * spacing + spacing * j;

			Go.killAllTweensWithTarget(transform);

			Go.to(transform, 0.4f, new GoTweenConfig().localPosition(localPosition).setEaseType(GoEaseType.QuadOut).setDelay((float)(num - j - 1) * 0.125f));
		}
	}

	private void SetLetterMesh(tk2dTextMesh meshFilter, char character)
	{
		meshFilter.text = character.ToString();
	}

	private void OnAllLettersCollected()
	{
		if (!IsShown)
			return;
		int[] array = new int[Mathf.Min(letterOrder.Length, letters.Length)];
		for (int i = 0; i < array.Length; i++) {
			array[i] = i;
		}
		HyperExtensions.Shuffle<int>(array);
		
		if (UserDetails.AudioOn && letterRewardAudioClip)
		{
			AudioSource.PlayClipAtPoint(letterRewardAudioClip, Vector3.zero);
		}
		
		for (int j = 0; j < array.Length; j++) {
			letters[array[j]].GetComponent<ColourCycle>().enabled = true;
			Transform transform = letters[array[j]].transform;
			Go.to(transform, 0.25f, new GoTweenConfig().scale(2f).setEaseType(GoEaseType.BackOut).setDelay((float)j * 0.25f).onComplete(delegate(AbstractGoTween tween) {
				Go.to(transform, 0.25f, new GoTweenConfig().scale(normalSize).setEaseType(GoEaseType.BackOut).setDelay(0.05f));
			}));
		}
		
		Timer.In(0.25f * array.Length, new Timer.Callback(AnimateAgain), null);
	}
	
	public void AnimateAgain()
	{
		int count = Mathf.Min(letterOrder.Length, letters.Length);
		var array = new int[count];
		for (int i = 0; i < array.Length; i++) {
			array[i] = i;
		}
		HyperExtensions.Shuffle<int>(array);
		for (int j = 0; j < count; j++) {
			Transform transform = letters[array[j]].transform;
			Go.to(transform, 0.25f, new GoTweenConfig().scale(2f).setEaseType(GoEaseType.BackOut).setDelay((float)j * 0.25f).onComplete(delegate(AbstractGoTween tween) {
				Go.to(transform, 0.25f, new GoTweenConfig().scale(normalSize).setEaseType(GoEaseType.BackOut).setDelay(0.05f));
			}));
		}
		Timer.In(0.25f * count, new Timer.Callback(StopAnimation), null);
	}
	
	public void StopAnimation()
	{
		int count = Mathf.Min(letterOrder.Length, letters.Length);
		var array = new int[count];
		for (int i = 0; i < array.Length; i++) {
			array[i] = i;
		}
		HyperExtensions.Shuffle<int>(array);
		for (int j = 0; j < count; j++) {
			letters[array[j]].transform.localScale = new Vector3(normalSize, normalSize, normalSize);
			letters[array[j]].GetComponent<ColourCycle>().enabled = false;
			letters[array[j]].GetComponent<ColourCycle>().SetColourManually(Color.white);
		}
	}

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

	private void OnLetterCollected(Letter letter)
	{
		gameManager.sessionStats.wordCollected += letter.Character;

		if (gameManager.sessionStats.wordCollected != null) {
			char[] word = gameManager.sessionStats.wordCollected.ToCharArray();

			for (int i = 0, n = word.Length; i < n; i++) {
				SetLetterMesh(letters[i], word[i]);
				Transform transform = letters[i].transform;

				Go.to(transform, scaleDuration, new GoTweenConfig().scale(2f).setEaseType(GoEaseType.BackOut).onComplete(delegate(AbstractGoTween tween) {
					Go.to(transform, scaleDuration, new GoTweenConfig().scale(normalSize).setEaseType(GoEaseType.BackOut).setDelay(0.05f));
				}));
			}
		}
	}

	private void Awake()
	{
		for (int i = 0; i < letters.Length; i++) {
			Transform transform = letters[i].transform;
			Vector3 localPosition = transform.localPosition;
			localPosition.x = -35f;
			transform.localPosition = localPosition;
		}

		Letter.OnLetterCollected += OnLetterCollected;
		LevelController.OnLettersSpawned += OnLettersSpawned;
		LevelController.OnAllLettersCollected += OnAllLettersCollected;
		LevelController.OnLevelDespawning += this.Hide;
		GameManager.OnRoundEnd += this.Hide;
	}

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
