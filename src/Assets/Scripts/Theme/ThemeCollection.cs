/*
 * Editor-created asset that lists themes, each holding a background prefab, a background colour
 * and a set of materials. Both indexers wrap with modulo, so index 5 over 3 themes gives theme 2,
 * and Random picks uniformly.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "priviRel/Theme Collection", fileName = "themes-collection.asset")]
public class ThemeCollection : ScriptableObject
{
    [SerializeField]
    Theme[] themes;

    public int Count { get { return themes.Length; } }

    public Theme this[int theme]
    {
        get
        {
            // A negative index stays negative under %, so it is out of range; an empty array
            // divides by zero.
            return themes[theme % themes.Length];
        }
    }

    public Theme Random { get { return themes[UnityEngine.Random.Range(0, themes.Length)]; } }

    public int IndexOf(Theme theme)
    {
        return Array.IndexOf(themes, theme);
    }
}

[Serializable]
public class Theme
{
    public GameObject BackgroundPrefab { get { return backgroundPrefab; } }
    [SerializeField]
    GameObject backgroundPrefab;

    public Color BackgroundColor { get { return backgroundColor; } }
    [SerializeField]
    Color backgroundColor;

    public Material this[int colour]
    {
        get
        {
            return colours[colour % colours.Length];
        }
    }

    public Material Random { get { return colours[UnityEngine.Random.Range(0, colours.Length)]; } }
    [SerializeField]
    Material[] colours;
}
