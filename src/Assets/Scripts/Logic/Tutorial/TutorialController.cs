/*
 * Runs a sequence of tutorial pages inside a popup and tears them down when closed. ShowTutorials
 * opens TutorialPopup and starts _ShowTutorials. That coroutine loads each page prefab from
 * Resources and attaches a TutorialPanel to it. It slides the new page in and the previous one
 * out, then waits for a panel click before moving on. CloseTutorial runs the pending callbacks and
 * closes the popup, moving to the pre-game screen when the menu was in its tutorial state.
 * OnDisable stops the coroutine and destroys any pages still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class TutorialController : MonoBehaviour,
  IBackButtonHandler
{
    [SerializeField] PopUpPanel TutorialPopup;

    [SerializeField] PopUpPanel GameStartPopUp;

    /// <summary>
    /// Default sequence used when ShowTutorials gets null; the array order is the order the pages
    /// are shown.
    /// </summary>
    public static readonly string[] AllTutorials = new string[]
    {
    "Tutorials/TutorialMove",
    "Tutorials/TutorialTurn",
    "Tutorials/TutorialReverse",

    "Tutorials/TutorialBits",

    "Tutorials/TutorialTeleporter",
    "Tutorials/TutorialTrigger",

    "Tutorials/TutorialPowerupShield",
    "Tutorials/TutorialPowerupScore",
    "Tutorials/TutorialPowerupTimer",
    "Tutorials/TutorialPowerupRage",
    "Tutorials/TutorialPowerupSpeed",
    "Tutorials/TutorialPowerupDetonate",

    "Tutorials/TutorialPainting",

    "Tutorials/TutorialWanderer",
    "Tutorials/TutorialSeeker",
    "Tutorials/TutorialCoinThief",
    "Tutorials/TutorialFlyingEnemy",
    };

    /// <summary>
    /// A five-entry subset of AllTutorials; this class does not read it.
    /// </summary>
    public static readonly string[] StartingTutorials = new string[]
    {
        "Tutorials/TutorialMove",
        "Tutorials/TutorialTurn",
        "Tutorials/TutorialReverse",
        "Tutorials/TutorialBits",
        "Tutorials/TutorialPowerupDetonate",
    };

    /// <summary>
    /// Non-null while a sequence is running, and ShowTutorials refuses to start a second one.
    /// </summary>
    Coroutine _coroutine = null;
    System.Action _onComplete = null;
    /// <summary>
    /// Pages currently alive, including one still sliding out, so that OnDisable can destroy them.
    /// </summary>
    readonly List<ITutorial> _instances = new List<ITutorial>();

    public void ShowTutorials(string[] tutorials = null, System.Action onComplete = null)
    {
        if (_coroutine != null)
        {
            Debug.LogError("TutorialContoller.ShowTutorials: there is already tutorials running.");
            return;
        }

        // Callbacks accumulate with +=, and CloseTutorial invokes and clears all of them together.
        _onComplete += onComplete;
        TutorialPopup.OpenPanelPressed();

        _coroutine = StartCoroutine(_ShowTutorials(tutorials ?? AllTutorials));
    }

    IEnumerator _ShowTutorials(string[] tutorials)
    {
        yield return null;

        bool moveNext = false;
        ITutorial previous = null;

        TutorialPanel tutorialPanel = Resources.Load<TutorialPanel>("Tutorials/TutorialPanel");
        Action onButtonPressed = () => { moveNext = true; };

        for (int i = 0; i < tutorials.Length; ++i)
        {
            ITutorial tutorial = Instantiate(Resources.Load<ITutorial>(tutorials[i]));
            // The panel is parented to the page's UI with worldPositionStays false, so it keeps
            // its local layout and slides along with the page.
            TutorialPanel panel = Instantiate(tutorialPanel, tutorial.UI, false);
            panel.SetTutorial(tutorial, i == tutorials.Length - 1);
            panel.OnClick += onButtonPressed;

            // Each page starts 55 units to the right and slides to x = 0 in 0.5 s, while the
            // previous page slides to x = -55.
            tutorial.UI.position = new Vector3(55, 1.5f, -8.5f);
            Go.to(tutorial.UI, 0.5f, new GoTweenConfig().position(new Vector3(0f, 1.5f, -8.5f)).setEaseType(GoEaseType.CircOut));

            if (previous != null)
            {
                // Copied into a per-iteration local because previous is reassigned below; the
                // completion lambda needs the page that was current when its tween started.
                ITutorial cached = previous;
                Go.to(cached.UI, 0.5f, new GoTweenConfig().position(new Vector3(-55f, 1.5f, -8.5f)).setEaseType(GoEaseType.CircOut))
                    .setOnCompleteHandler(tween =>
                    {
                        _instances.Remove(cached);
                        Destroy(cached.gameObject);
                    });
            }

            _instances.Add(tutorial);
            previous = tutorial;

            while (!moveNext) yield return null;
            // The wait above resumes only after a panel click sets moveNext. Clearing it makes the
            // next page wait for its own click, and a page is recorded as shown only after that
            // click.
            moveNext = false;

            UserDetails.ShownTutorial(tutorials[i]);
        }

        CloseTutorial();

        _coroutine = null;
    }

    [ContextMenu("Close")]
    public void CloseTutorial()
    {
        // Returns early when the object is inactive, so the callbacks, the popup close and the
        // analytics event are all skipped.
        if (!gameObject.activeSelf) return;

        if (MenuManager.Instance.MenuState == MenuManager.State.Tutorial)
        {
            MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
            GameManager.Instance.SpawnLevel(0, true);
            GameStartPopUp.OpenPanelPressed();
        }

        _onComplete?.Invoke();
        _onComplete = null;

        TutorialPopup.ClosePanelPressed();

        UserDetails.Instance.ShownTutorial();
        Analytics.CustomEvent("Tutorial_Viewed");
    }

    public bool OnBackButton()
    {
        CloseTutorial();

        return true;
    }

    void OnDisable()
    {
        BackButtonController.RemoveHandler(this);

        if(_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        foreach (var instance in _instances)
        {
            Destroy(instance.gameObject);
        }
        _instances.Clear();

        Resources.UnloadUnusedAssets();

        _onComplete = null;
    }
    void OnEnable()
    {
        BackButtonController.AddHandler(this);
    }
}
