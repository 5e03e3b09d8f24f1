/*
 * Base for looping tutorial clips, each filmed by its own camera into a 256x256 RenderTexture
 * exposed as RenderTarget, together with a message and a UI transform. Enabling starts the
 * subclass's ShowTutorial coroutine; disabling stops it and calls ResetTutorial; destroying
 * releases the texture.
 */
using System.Collections;
using UnityEngine;

public abstract class ITutorial : MonoBehaviour
{
    public string Message { get { return message; } }
    public Transform UI { get { return ui; } }

    public RenderTexture RenderTarget { get; private set; }

    [SerializeField]
    private string message;

    [SerializeField]
    private Transform ui;
    [SerializeField]
    private new Camera camera;

    protected virtual void Awake()
    {
        // The texture is created in Awake, so a subclass that overrides Awake has to call the
        // base.
        RenderTarget = new RenderTexture(256, 256, 24);
        camera.targetTexture = RenderTarget;
    }
    private void OnDestroy()
    {
        if (RenderTarget != null)
        {
            RenderTarget.Release();
            Destroy(RenderTarget);
            RenderTarget = null;
            camera.targetTexture = null;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        ResetTutorial();
    }

    private void OnEnable()
    {
        StartCoroutine(ShowTutorial());
    }

    protected abstract IEnumerator ShowTutorial();
    protected abstract void ResetTutorial();
}
