/*
 * Editor-created asset that stores an array of material sets, each set being its own array of
 * materials.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "priviRel/Material Catalogue", fileName = "materialCatalogue#.asset")]
public class MaterialSetsCatalogue : ScriptableObject
{
    [Serializable]
    public struct MatPair
    {
        public Material[] materials;
    }

    public MatPair[] materialSets;
}
