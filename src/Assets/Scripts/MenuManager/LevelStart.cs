using UnityEngine;

/// <summary>
/// The panel shown at the start of a level on the first play-through (MenuManager shows and hides it).
/// </summary>
public class LevelStart : MonoBehaviour
{
}
