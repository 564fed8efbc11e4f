/*
 * Shows a loading screen that survives the scene change while the next scene loads. Awake frees
 * memory, builds the fade and bottom-bar UI under the UICamera, and counts the loading-page
 * sprites; Start resets the progress bar and picks a background and tip. The first Update starts a
 * fade-in whose callback runs StartLoad, which loads the lobby when no map was set through
 * SetLoadSceneInfo, or else the map's scene, downloading its bundle first if it is not cached.
 * Update mirrors the async progress on the bar and label, then destroys this object once StartLoad
 * sets bIsLoaded. MapInfo is static, so it must be set before this object starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingController : MonoBehaviour
{
    /// <summary>
    /// The index is padded to three digits, so index 7 becomes "Loading_page_007".
    /// </summary>
    private const string strFormatLoadingPage = "Loading_page_{0:D3}";

    public static int LoadingPageMin=1;
    /// <summary>
    /// CalcLoadingPageMinMax overwrites both values in Awake; Max is used as the exclusive upper
    /// bound of an int Random.Range.
    /// </summary>
    public static int LoadingPageMax=13;
    /// <summary>
    /// Null means the lobby is loaded and a lobby tip is shown.
    /// </summary>
    private static ResMap MapInfo;
    /// <summary>
    /// Update returns early while this is null, so the bar stays untouched until StartLoad assigns
    /// it.
    /// </summary>
    public AsyncOperation ao;
    private float FakeProgress;
    private UILabel LoadingLabel;
    private UISlider Progress;
    private bool bIsLoaded;
    private bool bIsStartedFadeIn;
    private ScreenChanger screenChanger;
    private Transform RootPanel;
    private Transform RootPanelBottom;

    private GameObject TipInfo;
    private UILabel LbTip;//유저 팁
    private UISprite SpBaseBG;

    public static void ReassignShaders()
    {
        // Gives every shared material of every renderer the shader that Shader.Find returns for
        // the same name; an exception on any slot is swallowed so the remaining materials are
        // still processed.
        var renders = FindObjectsOfType<Renderer>();
        foreach(var rend in renders)
        {
            var mats = rend.sharedMaterials;
            for(int i = 0 ; i < mats.Length ; i++)
            {
                try
                {
                    mats[i].shader = Shader.Find(mats[i].shader.name);
                }
                catch (System.Exception)
                {
                }

            }
        }
    }

    public static void SetLoadSceneInfo(ResMap InMapInfo)
    {
        MapInfo = InMapInfo;
    }

    public static ResMap mapInfo
    {
        get { return MapInfo; }
    }

    private void Awake()
    {
        Skill.TargetElementPool.Reset();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        // Keeps this object and its coroutine alive across the level switch, so it can finish the
        // load and destroy itself.
        DontDestroyOnLoad(gameObject);
        GameObject rootObj = Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity) as GameObject;

        GameObject UIRoot = GameObject.Find("UICamera");
        RootPanel = UIRoot.transform.FindChild("Anchor/Panel");
        SpBaseBG = UIRoot.transform.FindChild("Anchor/SpBaseBG").GetComponent<UISprite>();


        GameObject RootPanelBottomObj = Instantiate(Resources.Load("Prefabs/UI/Loading_Anchor_Bottom"), Vector3.zero, Quaternion.identity) as GameObject;
        RootPanelBottomObj.transform.parent = UIRoot.transform;
        RootPanelBottomObj.transform.localScale = Vector3.one;
        RootPanelBottom = RootPanelBottomObj.transform.FindChild("Panel");
        
        rootObj.transform.parent = UIRoot.transform;
        rootObj.transform.localScale = Vector3.one;
        UIAnchor anchor = rootObj.GetComponent<UIAnchor>();
        anchor.uiCamera = UIRoot.GetComponent<Camera>();
        screenChanger = rootObj.GetComponentInChildren<ScreenChanger>();
        TipInfo = RootPanelBottom.FindChild("TipInfo").gameObject;

        // Must run after SpBaseBG is assigned, because it reads that sprite's atlas.
        CalcLoadingPageMinMax();

        RemainCoolTimeManager.UnRegister();
    }

    private void Start()
    {
        Progress = RootPanelBottom.FindChild("Progress Bar").GetComponent<UISlider>();
        Progress.value = 0.0f;
        LoadingLabel = Progress.transform.FindChild("LoadingLabel").GetComponent<UILabel>();
        LoadingLabel.text = "0%";
        InitLoadingUI();
        Singleton<MusicManager>.instance.StopAllMusic(1.0f);
    }

    private void CompletedFadeIn()
    {
        // The load only begins once the fade-in has finished.
        StartCoroutine(StartLoad());
    }

    private void CompletedFadeOut()
    {
    }

    private IEnumerator StartLoad()
    {
        AssetBundleManager.instance.ClearScenes(MapInfo == null ? null : MapInfo.SceneName);
        if (MapInfo == null)
        {
            ao = Application.LoadLevelAsync("MainLobby");
        }
        else
        {
            if (!AssetBundleManager.instance.IsCachingScene(MapInfo.SceneName))
            {
                string url = AssetBundleManager.instance.GetSceneBundleURL(MapInfo.SceneName);
                string bundleName = AssetBundleManager.instance.GetSceneBundleName(MapInfo.SceneName);
                string version = EncryptedPlayerPrefs.GetString(bundleName + ".scenes");

                // Without a URL or stored version the bundle cannot be requested, so it falls back
                // to scene 0.
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(version))
                {
                    Application.LoadLevel(0);
                    yield break;
                }

                // The stored version is parsed as the cache version, so a different version string
                // makes Unity download the bundle again.
                using (WWW www = WWW.LoadFromCacheOrDownload(url, 1, uint.Parse(version)))
                {
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Application.LoadLevel(0);
                        yield break;
                    }

                    AssetBundleManager.instance.AddBundle(bundleName, www.assetBundle, true);
                    www.Dispose();
                }
            }

            ao = Application.LoadLevelAsync(MapInfo.SceneName);
        }

        bool hasPro = true;
        if (hasPro)
        {
            // With activation held, progress stops at 0.9 while loading; the loop waits for that
            // point, then releases activation so isDone can become true.
            ao.allowSceneActivation = false;
            while (ao.progress < 0.9f)
            {
                yield return null;
            }
            ao.allowSceneActivation = true;
        }

        while (!ao.isDone)
        {
            yield return null;
        }

        // Runs once the new scene is active; setting bIsLoaded afterwards lets Update destroy this
        // object.
        ReassignShaders();
        bIsLoaded = true;
    }

    private void Update()
    {
        if (!bIsStartedFadeIn)
        {
            screenChanger.FadeIn(0.5f, CompletedFadeIn);
            bIsStartedFadeIn = true;
        }
        else
        {
            if (ao == null)
                return;

            if (bIsLoaded)
            {
                Destroy(gameObject);
                return;
            }

            // Maps the 0–0.9 loading range to 0–1: progress 0.45 gives 0.5, shown as "50%". The
            // bar never drops below 0.05, though the label can still read "0%".
            float tempProgress = ao.progress / 0.9f;
            Progress.value = Mathf.Max(0.05f, tempProgress);
            tempProgress *= 100.0f;
            LoadingLabel.text = ((int)tempProgress).ToString() + "%";
        }
    }

    /// <summary>
    /// Counts consecutive atlas sprites starting at page 001 and stops at the first missing index.
    /// With pages 001–013 present, index ends at 14, so Max is 14. If SpBaseBG is null, Min and Max
    /// both stay 1.
    /// </summary>
    private void CalcLoadingPageMinMax()
    {
        LoadingPageMin = 1;
        LoadingPageMax = 1;
        int index = LoadingPageMin;
        if (SpBaseBG == null)
            return;

        UISpriteData Sprite = SpBaseBG.atlas.GetSprite(string.Format(strFormatLoadingPage, index));
        while (Sprite != null)
        {
            ++index;
            Sprite = SpBaseBG.atlas.GetSprite(string.Format(strFormatLoadingPage, index));
        }

        LoadingPageMax = index;
    }

    private void InitLoadingUI()
    {
        LbTip = RootPanelBottom.FindChild("TipInfo/SpTibBG/LbTip").GetComponent<UILabel>();

        // 배틀 레벨 아닐시 로딩 화면 (LobbyLevel , CharacterSetting)
        if (MapInfo == null)
        {
            // The int overload of Random.Range excludes Max, so only existing pages are picked;
            // when Min equals Max it returns Min.
            SpBaseBG.spriteName = string.Format(strFormatLoadingPage, UnityEngine.Random.Range(LoadingPageMin, LoadingPageMax));

            //로비 로딩 Tip은 0으로 고정
            List<ResMapTip> ResMapTipList = ResouceManager.instance.GetMapTip(0);
            if (ResMapTipList != null)
            {
                int index = UnityEngine.Random.Range(0, ResMapTipList.Count);
                LbTip.text = string.Format("[F0B400]TIP : [FFF8CA]{0}", ResMapTipList[index].Description);
            }

            return;
        }
        else
        {
            // For a battle map the background is left as is, and only the tip is chosen, using the
            // map's TipID.
            List<ResMapTip> ResMapTipList = ResouceManager.instance.GetMapTip(MapInfo.TipID);
            if (ResMapTipList != null)
            {
                LbTip.text = string.Format("[F0B400]TIP : [FFF8CA]{0}", ResMapTipList[UnityEngine.Random.Range(0, ResMapTipList.Count)].Description);
            }
        }
    }
}
