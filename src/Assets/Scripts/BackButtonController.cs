using System.Collections.Generic;
using UnityEngine;

public class BackButtonController : MonoBehaviour
{
    private static BackButtonController _instance;
    public static BackButtonController Instance => _instance
    ? _instance
    : _instance = FindObjectOfType<BackButtonController>();

    private readonly List<IBackButtonHandler> handlers = new List<IBackButtonHandler>();
    public static void AddHandler(IBackButtonHandler handler)
    {
        if (!Instance.handlers.Contains(handler))
        {
            Instance.handlers.Add(handler);
        }
    }
    public static void RemoveHandler(IBackButtonHandler handler)
    {
        Instance.handlers.Remove(handler);
    }
    private void Update()
    {
#if UNITY_EDITOR || UNITY_STANDALONE
        //Triggers back from anywhere in app on Esc key press. 
        if (Input.GetKeyDown(KeyCode.Escape))
#elif UNITY_ANDROID
        //Triggers back from anywhere in app on hardware Back button on Android.
        if (Input.GetKeyDown(KeyCode.Escape))
#else
        if (false)
#endif
        {
            for (int i = handlers.Count; i-- > 0/*cant change for loop direction*/;)
            {
                if (handlers[i].OnBackButton())
                {
                    break;//traverses list in reversed order and calls OnBackbutton - breaks when succesful
                }
            }
        }
    }
}
