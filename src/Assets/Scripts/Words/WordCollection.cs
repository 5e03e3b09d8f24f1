/*
 * Editor-created asset of words. Callers receive a copy of the array. GetWordWithLetters picks
 * among words of exactly that length and returns null when the length is zero or no word matches.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "priviRel/Word Collection", fileName = "words-collection.asset")]
public class WordCollection : ScriptableObject
{
    [SerializeField]
    string[] words;

    public string[] Words { get { return words.Clone() as string[]; } }

    public string GetWordWithLetters(int letters)
    {
        if (letters == 0)
        {
            return null;
        }

        string[] match = Array.FindAll(words, word => word.Length == letters);
        return match.Length == 0 ? null : match.Random();
    }
}
