using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds size copies of prefab, made up front as inactive children of the pool. Handing one out
/// sets it active; taking it back sets it inactive again.
/// </summary>
public class ObjectPoolScript : MonoBehaviour
{
	public GameObject prefab;
	public int size;

	List<GameObject> freeObjects = new List<GameObject>();
	List<GameObject> activeObjects = new List<GameObject>();

	void Awake()
	{
		for (int i = 0; i < size; ++i)
		{
			GameObject obj = Instantiate(prefab, transform);
			obj.SetActive(false);
			freeObjects.Add(obj);
		}
	}

	// A free object, set active, or null when none is free (callers never ask it to grow).
	public GameObject GetFreeObject(bool grow)
	{
		if (freeObjects.Count == 0)
		{
			return null;
		}
		GameObject obj = freeObjects[freeObjects.Count - 1];
		freeObjects.RemoveAt(freeObjects.Count - 1);
		activeObjects.Add(obj);
		obj.SetActive(true);
		return obj;
	}

	// Taking back an object that is not handed out (e.g. released twice) does nothing.
	public void ReleaseObject(GameObject obj)
	{
		if (activeObjects.Remove(obj))
		{
			obj.SetActive(false);
			freeObjects.Add(obj);
		}
	}

	public void ReleaseAllObjects()
	{
		for (int i = activeObjects.Count - 1; i >= 0; --i)
		{
			ReleaseObject(activeObjects[i]);
		}
	}

	/// <summary>
	/// The pool's own list of handed-out objects, in the order they were handed out. Releasing
	/// removes from it, so a caller releasing while it loops must go backwards.
	/// </summary>
	public List<GameObject> GetAllActiveObjectsList()
	{
		return activeObjects;
	}
}
