/*
 * Keeps one shared record per image URL, so every UI texture that asks for the same URL gets the
 * same Texture2D. AddDownloadTexture creates the record on first request and starts the
 * DownloadTexture coroutine. Later requesters are queued on the record until Apply hands them the
 * texture, or they get it at once if the download has finished. Downloaded images can be written
 * as PNG files under persistentDataPath, with PlayerPrefs mapping each URL to its file name and
 * size. PrecacheFriendsPhoto fills records from those files ahead of time. Init must run first,
 * because it sets the cache folder and restores the file counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// DownloadedTexture 를 관리하는 매니저이다.
/// 텍스처를 캐시하고 파일로 저장하는 역할을 한다.
/// </summary>
public class DownloadTextureManager : Singleton<DownloadTextureManager>
{
    /// <summary>
    /// Shared state for one URL: the texture, whether it has arrived, and the UI textures still
    /// waiting for it. The dictionary maps each waiting texture to itself, so it works as a set
    /// that ignores duplicates.
    /// </summary>
    public class DownloadTextureRef
    {
        public bool bSaveCache;
        private Dictionary<UIDownloadTexture, UIDownloadTexture> DicRefs = new Dictionary<UIDownloadTexture, UIDownloadTexture>();
        private bool bDownloaded = false;
        private string URL;
        private Texture2D Tex;

        public DownloadTextureRef(string inURL)
        {
            URL = inURL;
        }

        public bool downloaded
        {
            get { return bDownloaded; }
            set { bDownloaded = value; }
        }
        public string url
        {
            get { return URL; }
        }
        public Texture2D texture
        {
            get { return Tex; }
            // DontDestroyOnLoad keeps the shared texture alive across scene loads, because records
            // outlive scenes.
            set
            {

                Tex = value;
                GameObject.DontDestroyOnLoad(Tex);
            }
        }
        public void ClearRefs()
        {
            DicRefs.Clear();
        }
        /// <summary>
        /// Only removes a texture that is still waiting. Once downloaded, AddRef applies the
        /// texture directly and nothing is queued, so this has no effect.
        /// </summary>
        public void RemoveRef(UIDownloadTexture dt)
        {
            if (false == DicRefs.ContainsKey(dt))
                return;

            DicRefs.Remove(dt);
        }
        public void AddRef(UIDownloadTexture dt)
        {
            if (downloaded)
            {
                // 이미 다운로드 받아온 텍스쳐가 있으므로 바로 적용
                dt.mainTexture = Tex;
                return;
            }

            if (DicRefs.ContainsKey(dt))
                return;

            DicRefs.Add(dt, dt);
        }

        /// <summary>
        /// Gives the texture to every waiting UI texture and clears the queue. An exception from
        /// one target is swallowed so the remaining targets still get the texture.
        /// </summary>
        public void Apply()
        {
            foreach (KeyValuePair<UIDownloadTexture, UIDownloadTexture> result in DicRefs)
            {
                try
                {
                    result.Value.mainTexture = Tex;
                }
                catch (Exception e)
                {
                    e = null;
                }
            }
            DicRefs.Clear();
        }
    }

    /// <summary>
    /// 저장되어진 이미지의 갯수
    /// </summary>
    private const string CacheImageCountKey = "CacheImageCount";
    /// <summary>
    /// Static and persisted through CacheImageCountKey, so cache file names keep counting up across
    /// sessions instead of restarting at image_0.
    /// </summary>
    private static int CacheImageCount = 0;
    /// <summary>
    /// Number of records that need no further work. DownloadTexture treats the dictionary count
    /// minus this value as the number of pending downloads when it throttles.
    /// </summary>
    private int DownloadedCount = 0;
    private static string CachePath = null;

    private Dictionary<string, DownloadTextureRef> DicDownloadTextures = new Dictionary<string, DownloadTextureRef>();

    protected override void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<DownloadTextureManager>();
            GameObject.DontDestroyOnLoad(gameObject);
        }
        else if (s_Instance != this)
        {
            GameObject.Destroy(this);
        }
    }
    /// <summary>
    /// 모든 멤버들을 초기화 한다.
    /// </summary>
    public override void Init()
    {
        base.Init();

        CachePath = Application.persistentDataPath + "/ImageCache/";

        if (PlayerPrefs.HasKey(CacheImageCountKey))
        {
            CacheImageCount = PlayerPrefs.GetInt(CacheImageCountKey);
        }
        else
        {
            // When no count is stored yet, the current value is written so later reads find the
            // key.
            PlayerPrefs.SetInt(CacheImageCountKey, CacheImageCount);
        }
    }
    public void Clear()
    {
    }

    /// <summary>
    /// Reads only from the disk cache. A URL with no usable cache entry is left out, so a later
    /// AddDownloadTexture still creates a record and downloads it. A loaded record is marked
    /// downloaded, so AddRef applies it immediately.
    /// </summary>
    private void PrecacheImage(string url)
    {
        if (string.IsNullOrEmpty(url))
            return;

        if (false == DicDownloadTextures.ContainsKey(url))
        {
            Texture2D tex = LoadCacheImage(url);
            if (tex == null)
                return;

            DownloadTextureRef newRef = new DownloadTextureRef(url);
            newRef.texture = tex;
            newRef.downloaded = true;
            DicDownloadTextures.Add(url, newRef);
        }
    }

    public void PrecacheFriendsPhoto(ResultDelegate result)
    {
        StartCoroutine("CoroutinePrecacheFriendsPhoto", result);
    }
    IEnumerator CoroutinePrecacheFriendsPhoto(ResultDelegate result)
    {
        if (KakaoHandler.IsUsable)
        {
            // 친구 이미지 미리 캐시
            PrecacheImage(KakaoLocalUser.Instance.profileImageUrl);
            // Yields after the local user's photo, and after the friends at indexes 0, 5, 10 and
            // so on, which spreads the file reads over several frames.
            yield return null;

            for (int i = 0; i < KakaoFriends.Instance.appFriends.Count; i++)
            {
                PrecacheImage(KakaoFriends.Instance.appFriends[i].profileImageUrl);
                if (i % 5 == 0)
                    yield return null;
            }

            for (int i = 0; i < KakaoFriends.Instance.friends.Count; i++)
            {
                PrecacheImage(KakaoFriends.Instance.friends[i].profileImageUrl);
                if (i % 5 == 0)
                    yield return null;
            }
        }
        // Precached records count as done, so they do not raise the pending count that
        // DownloadTexture uses for its delays.
        DownloadedCount = DicDownloadTextures.Count;

        yield return null;
        if (result != null)
            result(true);
    }


    public void RemoveDownloadTexture(UIDownloadTexture texture)
    {
        if (string.IsNullOrEmpty(texture.url))
            return;

        if (DicDownloadTextures.ContainsKey(texture.url))
        {
            DicDownloadTextures[texture.url].RemoveRef(texture);
        }
    }




    Texture2D LoadCacheImage(string url)
    {
        // The stored value has the form "fileName|WxH". For example, "image_3.PNG|128x128" reads
        // CachePath + "image_3.PNG" into a texture created at 128 by 128.
        if (PlayerPrefs.HasKey(url))
        {
            string cacheStr = PlayerPrefs.GetString(url);
            string[] cacheSP = cacheStr.Split('|');
            string[] size = cacheSP[1].Split('x');

            string filePath = CachePath + cacheSP[0];
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    System.IO.FileStream rstream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] bytes = new byte[rstream.Length];
                    rstream.Read(bytes, 0, bytes.Length);
                    rstream.Close();

                    Texture2D newTex = new Texture2D(int.Parse(size[0]), int.Parse(size[1]));
                    if (newTex.LoadImage(bytes))
                        return newTex;
                }
                catch (Exception)
                {
                }
            }
            // Reached when the file is missing, cannot be read, or does not decode. Removing the
            // key stops later calls from trying the same entry again.
            PlayerPrefs.DeleteKey(url);
        }
        return null;
    }

    void SaveCacheImage(string url, Texture2D tex)
    {
        try
        {
            if (!System.IO.Directory.Exists(CachePath))
            {
                System.IO.Directory.CreateDirectory(CachePath);
            }

            byte[] bytes = tex.EncodeToPNG();
            // The name comes from the counter before it is incremented. For example, with a
            // counter of 7 the file is image_7.PNG, the stored entry is "image_7.PNG|64x64" for a
            // 64 by 64 texture, and the counter becomes 8.
            string fileName = "image_" + CacheImageCount + ".PNG";

            string filePath = CachePath + fileName;

            System.IO.FileStream wstream = new System.IO.FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
            wstream.Write(bytes, 0, bytes.Length);
            wstream.Close();

            // These steps run only after the file write succeeds, so a failed write leaves no
            // PlayerPrefs entry and does not use up a number.
            CacheImageCount++;

            // PlayerPrefs 에 캐시 정보 저장
            string cacheStr = fileName + "|" + tex.width + "x" + tex.height;
            PlayerPrefs.SetString(url, cacheStr);
            PlayerPrefs.SetInt(CacheImageCountKey, CacheImageCount);
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// 텍스처를 추가하고, 처음 요청된 URL 이면 다운로드를 시작한다.
    /// </summary>
    /// <param name="texture"></param>
    public void AddDownloadTexture(UIDownloadTexture texture)
    {
        if (string.IsNullOrEmpty(texture.url))
            return;

        if (false == DicDownloadTextures.ContainsKey(texture.url))
        {
            DownloadTextureRef newRef = new DownloadTextureRef(texture.url);
            // Only the first requester decides whether the URL is saved to disk. The bCacheSave
            // values of later requesters for the same URL are ignored.
            newRef.bSaveCache = texture.bCacheSave;
            DicDownloadTextures.Add(texture.url, newRef);

            DicDownloadTextures[texture.url].AddRef(texture);

            StartCoroutine(DownloadTexture(newRef));
        }
        else
        {
            DicDownloadTextures[texture.url].AddRef(texture);
        }
    }

    /// <summary>
    /// 텍스처 다운로드
    /// </summary>
    /// <param name="dtRef"></param>
    IEnumerator DownloadTexture(DownloadTextureRef dtRef)
    {
        // Waits at most one frame for the cache system; the code does not check again.
        if (false == Caching.ready)
        {
            yield return null;
        }

        float waitValue = DicDownloadTextures.Count - DownloadedCount;
        // Delays only when more than three downloads are pending, using a random delay so they do
        // not all start together. For example, with 10 records and 2 done, 8 are pending and the
        // wait is 0.5 to 1.6 seconds.
        if (waitValue > 3)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, waitValue * 0.2f));
        }

        bool bSuccess = false;
        Texture2D temp = null;

        if (dtRef.bSaveCache)
            temp = LoadCacheImage(dtRef.url);

        if (temp != null)
        {
            dtRef.texture = temp;
            bSuccess = true;
        }

        int iCount = 0;
        // Tries up to 11 times. After the 11th failure the loop ends with bSuccess set but no
        // texture, so Apply later hands out a null texture.
        while (false == bSuccess)
        {
            using (WWW www = new WWW(dtRef.url))
            {
                iCount++;
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    dtRef.texture = www.texture;
                    bSuccess = true;
                }
                else if (iCount > 10)
                    bSuccess = true;
                www.Dispose();
            }

            // The throttle check runs after every attempt, including the successful one. With
            // three or fewer pending downloads, a failed attempt is retried without any delay.
            waitValue = DicDownloadTextures.Count - DownloadedCount;
            if (waitValue > 3)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, waitValue * 0.2f));
            }
        }

        // Writes to disk only images that came from the network, when caching was requested and a
        // texture exists.
        if (temp == null && dtRef.bSaveCache && dtRef.texture != null)
            SaveCacheImage(dtRef.url, dtRef.texture);

        DownloadedCount++;
        // Apply runs before downloaded is set. After that, any AddRef call applies the texture
        // directly instead of queueing.
        dtRef.Apply();
        dtRef.downloaded = true;
    }

    /// <summary>
    /// Builds the target-size texture by bilinear sampling of the source. Pixel index i maps to x =
    /// i % width and y = i / width. For example, with a 4 by 2 target, i = 5 samples the source at
    /// (0.25, 0.5).
    /// </summary>
    Texture2D ResizeTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        // create the new Texture2D with the desired size, and copy the pixels from the source to the destination using GetPixelBilinear. 
        Texture2D destination = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] colors = destination.GetPixels(0);
        float incX = (1.0f / (float)targetWidth);
        float incY = (1.0f / (float)targetHeight);
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = source.GetPixelBilinear(incX * ((float)i % targetWidth), incY * Mathf.Floor(i / targetWidth));
        }
        destination.SetPixels(colors, 0);
        destination.Apply();
        return destination;
    }
}
