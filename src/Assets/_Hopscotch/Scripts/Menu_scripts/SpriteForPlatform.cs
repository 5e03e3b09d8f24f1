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
#if UNITY_ANDROID
        string spriteToSet = android;
#elif UNITY_IOS
        string spriteToSet = iOS;
#else
        string spriteToSet = generic;
#endif
        var sprite = GetComponent<tk2dSprite>();
        if (sprite)
        {
            sprite.SetSprite(spriteToSet);
        }
    }
    #endregion /Unity
}
