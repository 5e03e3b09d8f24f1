/*
 * Shows one tutorial page: its message, a next or close icon, and the tutorial's render texture.
 * Click forwards a button press to the OnClick subscribers.
 */
using System;
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
    [SerializeField] tk2dTextMesh message;
    [SerializeField] MeshRenderer renderPlane;
    [SerializeField] tk2dSprite buttonIcon;

    public event Action OnClick;

    public void Click()
    {
        OnClick?.Invoke();
    }

    public void SetTutorial(ITutorial tutorial, bool isLast)
    {
        message.text = tutorial.Message;

        buttonIcon.SetSprite(isLast ? "Close_Icon" : "NextMap_Icon");

        // A property block overrides the texture on this renderer only, leaving the shared
        // material unchanged.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        block.SetTexture("_MainTex", tutorial.RenderTarget);

        renderPlane.SetPropertyBlock(block);
    }
}
