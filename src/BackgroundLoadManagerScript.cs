using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One queue entry. The callback may combine several delegates added by LoadFile, and www is set
/// when loading starts.
/// </summary>
public class LoadItem
{
	public string file;
	public LoadCallback callback;
	public WWW www;
	public bool loaded;
	public System.DateTime lastModified;
}

public class BackgroundLoadManagerScript : MonoBehaviour
{
	public bool debugOutput;

	private bool loading;
	private LoadItem itemBeingLoaded;
	private string wwwFileRoot="file:///";
	private string localStorageDir;
	private List<LoadItem> loadQueue=new List<LoadItem>();

	public static BackgroundLoadManagerScript instance{ get; private set; }
	
	void Awake ()
	{
		if (instance != null) {
			Destroy(this.gameObject);
			return;
		} else {
			instance=this;
		}
		// The loader outlives scene loads, so queued and loaded files persist across scenes.
		DontDestroyOnLoad(this.gameObject);
		localStorageDir=UnityEngine.Application.temporaryCachePath+"/";
	}
	
	
	void Start ()
	{
	}
	
	void Update ()
	{
		if(!loading)
		{
			LoadItem itemToLoad=GetNextItemToLoad();
			
			if(itemToLoad!=null)
			{
				StartCoroutine(StartLoading(itemToLoad));
			}
		}
	}
	
	private IEnumerator StartLoading(LoadItem item)
	{
		// This is set before the yield so that Update starts no second load while this one waits.
		loading=true;
		itemBeingLoaded=item;
		
		if(Debug.isDebugBuild && debugOutput)
		{
			Debug.Log("BackgroundLoadManagerScript: Started loading: "+item.file);
		}
		
		item.www=new WWW(wwwFileRoot+localStorageDir+item.file);
		
		yield return item.www;

		if(string.IsNullOrEmpty(item.www.error))
		{
			if(Debug.isDebugBuild && debugOutput)
			{
				Debug.Log("BackgroundLoadManagerScript: Finished loading: "+item.file);
			}

			item.loaded=true;

			if(item.callback!=null)
			{
				item.callback(item.file, true);
			}
		}
		else
		{
			if(Debug.isDebugBuild && debugOutput)
			{
				Debug.Log("BackgroundLoadManagerScript: Error loading: "+item.file+", "+item.www.error);
			}

			// Removing the failed entry stops GetNextItemToLoad from picking it again on the next
			// frame. A later LoadFile can queue it afresh.
			UnloadFile(item.file);

			if(item.callback!=null)
			{
				item.callback(item.file,false);
			}
		}
		
		itemBeingLoaded=null;
		loading=false;
	}
	
	private LoadItem GetNextItemToLoad()
	{
		foreach(LoadItem item in loadQueue)
		{
			if(!item.loaded)
			{
				return item;
			}
		}
		
		return null;
	}
	
	public bool LoadFile(string file, LoadCallback callback)
	{
		LoadItem existingItem=GetItemByFile (file);
		if(existingItem!=null)
		{
			if(callback!=null)
			{
				if(existingItem.loaded)
				{
					// For a file that is already loaded, the callback fires at once, inside this
					// call.
					callback(file, true);
				}
				else
				{
					existingItem.callback+=callback;
				}
			}
			return true;
		}

		// Only files on disk at call time are queued. A false result means nothing was queued and
		// the callback will not run.
		if(!File.Exists(localStorageDir+file))
		{
			return false;
		}
		
		LoadItem item=new LoadItem();
		item.file=file;
		item.callback=callback;
		item.lastModified=File.GetLastWriteTime(localStorageDir+file);
		
		loadQueue.Add(item);
		
		return true;
	}
		
	public void UnloadFile(string file)
	{
		LoadItem item=GetItemByFile(file);
		if(item!=null)
		{
			if(item.www!=null)
			{
				item.www.Dispose();
			}
			loadQueue.Remove(item);
		}
	}

	public WWW GetFileData(string file, out System.DateTime lastModified)
	{
		LoadItem item=GetItemByFile(file);
		if(item!=null && item.loaded)
		{
			lastModified=item.lastModified;
			return item.www;
		}
		
		// With no loaded data, the out value is today's date and the result is null.
		lastModified=System.DateTime.Today;
		return null;
	}
	
	private LoadItem GetItemByFile(string file)
	{
		foreach(LoadItem item in loadQueue)
		{
			if(item.file.CompareTo(file)==0)
			{
				return item;
			}
		}
		return null;
	}
	
	public bool IsLoading()
	{
		return loading;
	}
	public bool IsLoading(string file)
	{
		if(loading && itemBeingLoaded!=null && itemBeingLoaded.file.CompareTo(file)==0)
		{
			return true;
		}
		return false;
	}
	
	public bool PendingLoad(string file)
	{
		LoadItem item=GetItemByFile(file);
		
		if(item!=null)
		{
			// True while the file is queued but not yet loaded, including during its own load.
			return !item.loaded;
		}
		
		return false;
	}	
}
