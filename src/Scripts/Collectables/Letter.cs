/*
 * Collectable showing one letter or an underscore as a mesh, chosen by Character; pickup raises
 * OnLetterCollected, then base collection.
 */
using System;
using UnityEngine;

public class Letter : Collectable
{
    public enum eCharacter
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, _
    }

    [SerializeField]
    private Mesh[] letterMeshes;

    private eCharacter _character;
    public eCharacter Character
    {
        get { return _character; }
        set { SetLetterMesh(icon.GetComponent<MeshFilter>(), _character = value); }
    }

    public static event Action<Letter> OnLetterCollected;

    protected override void OnCollected()
    {
        if (OnLetterCollected != null)
            OnLetterCollected(this);

        base.OnCollected();
    }

    private void SetLetterMesh(MeshFilter meshFilter, eCharacter character)
    {
        // The enum value is the array index (A is 0, the underscore 26), so letterMeshes must
        // follow enum order; an index out of range logs an error and leaves the mesh unchanged.
        var index = (int)character;
        if (index < 0 || index >= letterMeshes.Length)
        {
            Debug.LogErrorFormat("Invalid eCharacter: {0}", character);
            return;
        }

        meshFilter.mesh = letterMeshes[index];
    }
}
