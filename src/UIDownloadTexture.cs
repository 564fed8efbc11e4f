/*
 * NGUI texture widget that shows a texture fetched for its url, falling back to the texture it
 * held at Awake. Setting a non-empty url, or enabling the widget while it has one, registers it
 * with the DownloadTextureManager singleton; disabling or destroying it unregisters it. An empty
 * url or a null texture restores the fallback.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/UIDownloadTexture")]
public class UIDownloadTexture : UITexture
{
    [SerializeField, HideInInspector] string mURL = null;

    [SerializeField]
    public bool bCacheSave = true;

    Texture DefaultTexture;

    public override Texture mainTexture
    {
        get
        {
            return base.mainTexture;
        }
        set
        {
            if(value == null)
            {
                // A null texture never reaches the base widget; it is replaced by the texture
                // captured in Awake.
                base.mainTexture = DefaultTexture;
            }
            else
            {
                base.mainTexture = value;
            }
        }
    }

    public string url
    {
        get
        {
            return mURL;
        }
        set
        {
            mURL = value;

            if (!string.IsNullOrEmpty(mURL))
            {
                Singleton<DownloadTextureManager>.instance.AddDownloadTexture(this);
            }
            else
            {
                mainTexture = DefaultTexture;
            }
        }
    }

    void Awake()
    {
        // Captured before any download, so it holds the texture the widget started with.
        DefaultTexture = base.mainTexture;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!string.IsNullOrEmpty(mURL))
        {
            Singleton<DownloadTextureManager>.instance.AddDownloadTexture(this);
        }
    }

    void OnDestroy()
    {
        if (!string.IsNullOrEmpty(mURL))
        {
            Singleton<DownloadTextureManager>.instance.RemoveDownloadTexture(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (!string.IsNullOrEmpty(mURL))
        {
            Singleton<DownloadTextureManager>.instance.RemoveDownloadTexture(this);
        }
    }
}
