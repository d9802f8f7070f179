using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads image files into textures and sprites on the frame after the request, and keeps one Asset
/// per url until it is disposed.
/// </summary>
public class ResManager : MonoBehaviour
{
    public enum AssetType
    {
        Sprite,
        Texture,
    }

    public enum AssetPath
    {
        StreamingAssets,
        Abs,
    }

    /// <summary>
    /// An image by url. A Sprite asset gets both sprite and texture, a Texture asset the texture only.
    /// The url is relative to StreamingAssets, or used as given for AssetPath.Abs.
    /// </summary>
    [Serializable]
    public class Asset
    {
        public string url;
        public AssetType type;
        public AssetPath path;

        // Cached assets are kept by DisposeAll unless it is asked to free those too.
        [NonSerialized] public bool cached;
        [NonSerialized] public Sprite sprite;
        [NonSerialized] public Texture2D texture;

        Asset()
        {
        }

        public Asset(string url, AssetType type = AssetType.Sprite, AssetPath path = AssetPath.StreamingAssets)
        {
            this.url = url;
            this.type = type;
            this.path = path;
        }
    }

    private static ResManager _instance;

    Dictionary<string, Asset> _dicAsset = new Dictionary<string, Asset>();

    public static ResManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ResManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ResManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// A url that is already loaded hands back the Asset loaded first, so callers can compare assets
    /// by reference. onFail gets the asset when the file is missing or unreadable.
    /// </summary>
    public void LoadAsset(Asset asset, Action<Asset> onLoaded, Action<Asset> onFail = null)
    {
        StartCoroutine(Load(asset, onLoaded, onFail));
    }

    IEnumerator Load(Asset asset, Action<Asset> onLoaded, Action<Asset> onFail)
    {
        yield return null;
        Asset loaded;
        if (!_dicAsset.TryGetValue(asset.url, out loaded))
        {
            if (!ReadFile(asset))
            {
                if (onFail != null)
                {
                    onFail(asset);
                }
                yield break;
            }
            loaded = asset;
            _dicAsset[asset.url] = asset;
        }
        // The sprite is made here, once, for a file just read or one that was first loaded as a Texture.
        if (asset.type == AssetType.Sprite && null == loaded.sprite)
        {
            loaded.sprite = CreateSprite(loaded.texture);
        }
        if (onLoaded != null)
        {
            onLoaded(loaded);
        }
    }

    bool ReadFile(Asset asset)
    {
        string file = asset.path == AssetPath.Abs ? asset.url : Path.Combine(Application.streamingAssetsPath, asset.url);
        byte[] bytes;
        try
        {
            bytes = File.ReadAllBytes(file);
        }
        catch (Exception)
        {
            return false;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(bytes))
        {
            return false;
        }
        texture.name = asset.url;
        asset.texture = texture;
        return true;
    }

    Sprite CreateSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public void DisposeAsset(Asset asset)
    {
        Asset loaded;
        if (_dicAsset.TryGetValue(asset.url, out loaded) && loaded == asset)
        {
            _dicAsset.Remove(asset.url);
        }
        if (null != asset.sprite)
        {
            Destroy(asset.sprite);
        }
        if (null != asset.texture)
        {
            Destroy(asset.texture);
        }
        asset.sprite = null;
        asset.texture = null;
    }

    /// <summary>
    /// Frees every loaded asset that is not cached, or all of them when containCache is set.
    /// </summary>
    public void DisposeAll(bool containCache = false)
    {
        foreach (Asset asset in new List<Asset>(_dicAsset.Values))
        {
            if (containCache || !asset.cached)
            {
                DisposeAsset(asset);
            }
        }
    }
}
