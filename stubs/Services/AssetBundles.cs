// Stands in for the game's asset-bundle patcher and bundle cache (LoadBundlesScene, AssetBundleManager, DynamicAtlasManager): nothing is downloaded, every scene counts as present, and the game loads from src/Resources.
using UnityEngine;

public class AssetInfo
{
	public enum ETranscendence
	{
		None,
		Transcendence,
		SecondTranscendence,
	}
}

// Added to the title's object to patch: there is nothing to download, so it reports the patch done at once.
public class LoadBundlesScene : MonoBehaviour
{
	void Start()
	{
		SendMessage("CompletedPatch");
		Destroy(this);
	}
}

public class AssetBundleManager
{
	public static readonly AssetBundleManager instance = new AssetBundleManager();

	// No bundle is ever held, so there is nothing to unload.
	public void Clear()
	{
	}

	public void ClearScenes(string keepSceneName)
	{
	}

	// Every scene is built into the player.
	public bool IsCachingScene(string sceneName)
	{
		return true;
	}

	public string GetSceneBundleURL(string sceneName)
	{
		return null;
	}

	public string GetSceneBundleName(string sceneName)
	{
		return sceneName;
	}

	public void AddBundle(string bundleName, AssetBundle bundle, bool bScene)
	{
	}
}

public class DynamicAtlasManager
{
	public static readonly DynamicAtlasManager Instance = new DynamicAtlasManager();

	// Atlases are never built from bundles: there are no asset names to forget.
	public void ClearAssetNames()
	{
	}
}
