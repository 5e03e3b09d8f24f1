using UnityEngine;

public class SpriteForPlatform : MonoBehaviour
{
    [SerializeField]
    private string android;
    [SerializeField]
    private string iOS;
    [SerializeField]
    private string generic;

    #region Unity
    private void OnEnable()
    {
        string spriteToSet = android;
        var sprite = GetComponent<tk2dSprite>();
        if (sprite)
        {
            sprite.SetSprite(spriteToSet);
        }
    }
    #endregion /Unity
}
