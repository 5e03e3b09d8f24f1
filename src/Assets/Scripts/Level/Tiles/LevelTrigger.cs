/*
 * A switch tile that flips between up and down whenever a collider with a Player component enters
 * it. It shows the matching material and raises OnSwitchToggle with itself.
 */
using UnityEngine;

public class LevelTrigger : LevelTile
{
    public bool IsDown { get; private set; }
    public event System.Action<LevelTrigger> OnSwitchToggle;

    [SerializeField]
    private Material _triggerDownMat;
    [SerializeField]
    private Material _triggerUpMat;

    public void Toggle()
    {
        IsDown = !IsDown;

        MeshRenderer renderer = GetMeshRenderer();
        renderer.material = (IsDown) ? _triggerDownMat : _triggerUpMat;

        if (OnSwitchToggle != null)
        {
            OnSwitchToggle(this);
        }
    }

    /// <summary>
    /// Unlike Toggle, this checks the renderer for null, so it also works on objects without a
    /// MeshRenderer.
    /// </summary>
    public void SetMaterials(Material up, Material down)
    {
        _triggerDownMat = down;
        _triggerUpMat = up;

        MeshRenderer renderer = GetMeshRenderer();
        if (renderer != null)
        {
            renderer.material = (IsDown) ? _triggerDownMat : _triggerUpMat;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<Player>())
        {
            Toggle();
        }
    }
}
