/*
 * Loads a configured list of asset bundles through Unity's cache, then serves assets out of them
 * by bundle type. Initial resets the counters and enables the component. Update then steps through
 * m_downlaodURL in order, at most one entry per frame, storing each finished bundle in a
 * dictionary keyed by its type and advancing progress by an equal share per entry. It disables
 * itself once the index passes the end. Load, LoadAsync, LoadAll and UnLoad act only after isDone
 * is set, and the Resources wrappers pass straight through to Unity.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class XDownloadPath  {
  public string       m_path;
  public string       m_tag = string.Empty;
  /// <summary>
  /// Key under which the loaded bundle is stored; two entries with the same type make
  /// Dictionary.Add throw in Update.
  /// </summary>
  public BundleType   m_type = BundleType.NON_BUNDLE;
  public System.Int32 m_versionNum = 1;
  
  public XDownloadPath(string path, int versionNum)
  {
    m_path            = path;
    m_versionNum      = versionNum;
  }
}

[AddComponentMenu("ProjectX/Manager/XDownloadManager")]
public class XDownloadManager : MonoBehaviour {
  
  public  XDownloadPath[]                         m_downlaodURL;

  private WWW                                     _m_www    = null;
  private System.Int32                            _m_curIndex;
  private System.Single                           _m_curProgress;
  private System.Single                           _m_tempProgress;
  /// <summary>
  /// Holds the entry count as a float, so each finished entry adds 1/count to progress.
  /// </summary>
  private System.Single                           _m_totalProgress;
  private System.Boolean                          _m_initial;   
  private System.Boolean                          _m_isDone;
  
  private Dictionary<BundleType, AssetBundle>     _m_bundles = new Dictionary<BundleType, AssetBundle>();
  
  public int                      m_MaxCacheSizeMB = 4096;
  
  public System.Boolean isInitial
  {
    get
    {
      return _m_initial;
    }
  }

  public System.Boolean isDone
  {
    get
    {
      return _m_isDone;
    }
  }
  
  public System.Single progress
  {
    get
    {
      return _m_curProgress;
    }
  }

  public System.String loadingBundle
  {
    get
    {
      // Once loading has passed the last entry, this yields an empty string.
      if(_m_curIndex >= 0 && m_downlaodURL != null && _m_curIndex < m_downlaodURL.Length)
      {
        return m_downlaodURL[_m_curIndex].m_tag;
      }
      return string.Empty;
    }
  }

	public System.Int64 spaceFree
	{
		get
		{
			return Caching.spaceFree;
		}
	}
	
	public System.Int64 spaceOccupied
	{
		get
		{
			return Caching.spaceOccupied;
		}
	}

  public void Initial()
  {
    _m_www            = null;
    _m_curIndex       = 0;
    _m_curProgress    = 0;
    _m_tempProgress   = 0;
    _m_totalProgress  = 0;
    _m_isDone         = false;
    
    _m_totalProgress  = m_downlaodURL.Length;
    
    // With an empty list, Update is never enabled, and the loader reports done with progress 1
    // straight away.
    if(_m_totalProgress > 0)
    {
      enabled = true;
    }
    else
    {
      _m_curProgress  = 1;
      _m_isDone       = true;
    }
    
    _m_initial        = true;
  }
  
  /// <summary>
  /// 清除cache中的bundle.
  /// </summary>
  public void CleanCache()
  {
    Caching.CleanCache();
  }

  /// <summary>
  /// 加載bundle中的asset.
  /// </summary>
  /// <param name="type"></param>
  /// <param name="name"></param>
  /// <returns></returns>
  public Object Load(BundleType type, string name)
  {
    AssetBundle asset = null;
    
    Object load = null;
    
    // Returns null before loading finishes, for a type with no stored bundle, and for any type
    // other than AUDIO_BUNDLE, the only case the switch handles.
    if(_m_isDone && _m_bundles.TryGetValue(type, out asset))
    {
      switch(type)
      {
        case BundleType.AUDIO_BUNDLE:
          load = asset.Load(name, typeof(AudioClip));
          break;
      }
    }
    
    return load;
  }
  
  public AssetBundleRequest LoadAsync(BundleType type, string name)
  {
    AssetBundle asset = null;
    
    AssetBundleRequest load = null;
    
    if(_m_isDone && _m_bundles.TryGetValue(type, out asset))
    {
      switch(type)
      {
        case BundleType.AUDIO_BUNDLE:
          load = asset.LoadAsync(name, typeof(AudioClip));
          break;
      }
    }
    
    return load;
  }
  
  /// <summary>
  /// 加載bundle中的所有asset.
  /// </summary>
  public Object[] LoadAll(BundleType type)
  {
    AssetBundle asset = null;
    
    Object[] load = null;
    
    if(_m_isDone && _m_bundles.TryGetValue(type, out asset))
    {
      switch(type)
      {
        case BundleType.AUDIO_BUNDLE:
          load = asset.LoadAll(typeof(AudioClip));
          break;
      }
    }
    
    return load;
  }
  
  /// <summary>
  /// 卸載bundle.
  /// </summary>
  /// <param name="asset"></param>
  /// <param name="unloadAllLoadedObjects"></param>
  public void UnLoad(BundleType type, bool unloadAllLoadedObjects)
  {
    if(_m_isDone)
    {
      AssetBundle bundle = null;
      
      if(_m_bundles.TryGetValue(type, out bundle))
      {
        // The key is removed after unloading, so later Load calls for this type return null.
        bundle.Unload(unloadAllLoadedObjects);
        
        _m_bundles.Remove(type);
      }
    }
  }
  
  /// <summary>
  /// 卸載所有bundles.
  /// </summary>
  public void UnLoadAll()
  {
    if(_m_isDone)
    {
      foreach(BundleType i in System.Enum.GetValues(typeof(BundleType)))
      {
        UnLoad(i, true);
      }
      
      // Clearing the flag makes isInitial report false after everything is unloaded.
      _m_initial = false;
    }
  }
  
  /// <summary>
  /// 查找指定type的object.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public Object[] FindObjectsOfTypeAllFromResources(System.Type type)
  {
    return Resources.FindObjectsOfTypeAll(type);
  }
  
  /// <summary>
  /// 加載指定路徑的單個archive.
  /// </summary>
  /// <param name="path"></param>
  /// <returns></returns>
  public Object LoadFromResources(string path)
  {
    return Resources.Load(path);
  }
  
  /// <summary>
  /// 加載指定類型和路徑的archive.
  /// </summary>
  /// <param name="path"></param>
  /// <param name="type"></param>
  /// <returns></returns>
  public Object LoadFromResources(string path, System.Type type)
  {
    return Resources.Load(path, type);
  }
  
  /// <summary>
  /// 加載指定路徑下的所有archives.
  /// </summary>
  /// <param name="path"></param>
  /// <returns></returns>
  public Object[] LoadAllFromResources(string path)
  {
    return Resources.LoadAll(path);
  }
  
  /// <summary>
  /// 加載指定路徑下的指定類型archives.
  /// </summary>
  /// <param name="path"></param>
  /// <param name="type"></param>
  /// <returns></returns>
  public Object[] LoadAllFromResources(string path, System.Type type)
  {
    return Resources.LoadAll(path, type);
  }

  /// <summary>
  /// 從內存中卸載所有的unused assets.
  /// </summary>
  /// <returns></returns>
  public AsyncOperation UnloadUnusedAssetsFromResources()
  {
    return Resources.UnloadUnusedAssets();
  }

  protected void Awake()
  {
    // Converts megabytes to bytes with long arithmetic; the default 4096 gives 4294967296, which
    // would not fit in an int. A negative value leaves the cache limit untouched.
    if(m_MaxCacheSizeMB >= 0)
      Caching.maximumAvailableDiskSpace = m_MaxCacheSizeMB * 1024L * 1024L;
    
    // Keeps Update from running until Initial enables it.
    enabled = false;
  }
  
	protected void Update()	
  {
    if(_m_www == null)
    {
      XDownloadPath data = m_downlaodURL[_m_curIndex];
      
      // An entry already cached at this version is not downloaded again; its bundle is taken from
      // the cache.
      if(!Caching.IsVersionCached(data.m_path, data.m_versionNum))
      {
        _m_www = WWW.LoadFromCacheOrDownload(data.m_path, data.m_versionNum);
      }
      else
      {
        // The cached bundle is stored and counted in the same frame, without keeping a WWW in
        // _m_www.
        _m_bundles.Add(data.m_type, WWW.LoadFromCacheOrDownload(data.m_path, data.m_versionNum).assetBundle);
        
        _m_tempProgress += 1.0f / _m_totalProgress;
        
        _m_curProgress   = _m_tempProgress;
        
        _m_curIndex++;
      }
    }
    else
    {
      if(_m_www.isDone)
      {
        // A failed entry still counts toward progress so the loop reaches the end; only its bundle
        // is missing from the dictionary.
        _m_tempProgress += 1.0f / _m_totalProgress;
        
        _m_curProgress   = _m_tempProgress;
        
        if(_m_www.error != null)
        {
          XDebug.LogError(_m_www.error);
        }
        else
        {
          XDownloadPath path = m_downlaodURL[_m_curIndex];
          
          _m_bundles.Add(path.m_type, _m_www.assetBundle);
        }
        
        _m_www           = null;
        
        _m_curIndex++;
      }
      else
      {
        // Adds the current request's share; e.g. with 4 entries, 2 done and the third at 0.4,
        // progress is 0.5 + 0.4/4 = 0.6.
        _m_curProgress   = _m_tempProgress + _m_www.progress / _m_totalProgress;
      }
    }
    
    // Checked every frame after the step, so the last entry sets isDone in the same frame it
    // completes.
    if(_m_curIndex >= m_downlaodURL.Length)
    {
      _m_isDone  = true;
      
      enabled    = false;
    }
  }
}
