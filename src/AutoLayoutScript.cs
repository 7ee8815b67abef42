/*
 * Spreads the active children of this object evenly along x or y, centred where the full set was
 * first placed. Start records the children sorted by position, their centre and the average gap
 * between neighbours. Update then re-spaces only the active ones each frame, and widens the gap by
 * spaceMultiplier for each hidden child.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoLayoutScript : MonoBehaviour
{
	public bool layoutInY;
	public float spaceMultiplier;
	
	private float center;
	private float minSpacing;
	private List<GameObject> childObjects = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
		foreach(Transform child in transform)
		{
			if(child.gameObject!=gameObject)
			{
				childObjects.Add(child.gameObject);
			}
		}
		
		if(layoutInY)
		{
			childObjects.Sort (delegate(GameObject a, GameObject b){return a.transform.localPosition.y.CompareTo(b.transform.localPosition.y);});
			center=(childObjects[0].transform.localPosition.y+childObjects[childObjects.Count-1].transform.localPosition.y)*0.5f;
			// This is the spread from the first child to the last. It becomes the average gap once
			// it is divided by the number of gaps below.
			minSpacing=childObjects[childObjects.Count-1].transform.localPosition.y-childObjects[0].transform.localPosition.y;
		}
		else
		{
			childObjects.Sort (delegate(GameObject a, GameObject b){return a.transform.localPosition.x.CompareTo(b.transform.localPosition.x);});
			center=(childObjects[0].transform.localPosition.x+childObjects[childObjects.Count-1].transform.localPosition.x)*0.5f;
			minSpacing=childObjects[childObjects.Count-1].transform.localPosition.x-childObjects[0].transform.localPosition.x;
		}
		
		// With a single child there are no gaps, so the spread of zero is kept as it is.
		if(childObjects.Count>1)
		{
			minSpacing/=(childObjects.Count-1); 
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		int turnedOnCount=0;
		
		foreach(GameObject child in childObjects)
		{
			if(child.activeSelf)
			{
				turnedOnCount++;
			}
		}
		
		int spacingCount=turnedOnCount-1;
		
		// With no active children there is nothing to place, and spacingCount would be negative.
		if(turnedOnCount==0)
		{
			return;
		}
		
		// Example: five children 10 apart, spaceMultiplier 5 and two hidden give a gap of
		// 10+5*2=20. The three active children span 40, so they sit at center-20, center and
		// center+20.
		float space=minSpacing + spaceMultiplier*(childObjects.Count-turnedOnCount);
		
		float totalWidth=space*(spacingCount);
		float pos=center-totalWidth*0.5f;
		
		foreach(GameObject child in childObjects)
		{
			if(child.activeSelf)
			{
				if(layoutInY)
				{
					child.transform.localPosition=new Vector3(child.transform.localPosition.x, pos, child.transform.localPosition.z);
				}
				else
				{
					child.transform.localPosition=new Vector3(pos, child.transform.localPosition.y, child.transform.localPosition.z);
				}
				
				pos+=space;
			}
		}
	}
}
