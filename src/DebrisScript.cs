/*
 * Gives pooled debris a timed lifetime and an optional borrowed child object. Reset picks a
 * lifetime of lifeTime plus or minus the variance and can clear velocity and child scale. Update
 * advances life, shrinks the child toward fadeOutScale over the last part of its life, and when
 * life runs out releases itself to its pool and restarts the count. SetChild moves another object
 * under this one and remembers its old parent and local transform. ReturnChild puts it back as it
 * was and calls the finish callback once.
 */
using UnityEngine;

public class DebrisScript : MonoBehaviour
{
	public float lifeTime=1.5f;
	public float lifeTimeVariance=0.15f;
	public float fadeAfterPercent=0.5f;
	public float easeOut=4.0f;
	public Vector3 fadeOutScale=Vector3.zero;
	public bool zeroVelocityOnReset=true;
	public bool resetScaleOnReset=false;

	public float myLifeTime{ get; private set; }
	
	private ObjectPoolScript fromPool;
	private float life;
	public GameObject child{ get; private set; }
	private bool startedWithChild;
	private GameObject returnChildTo;
	private Vector3 returnChildLocalPosition;
	private Quaternion returnChildLocalRotation;
	private Vector3 returnChildLocalScale;
	private Vector3 initialScale;
	private Rigidbody rigidBody;
	private DebrisFinishedCallback finishCallback;
	
	void Awake()
	{
		rigidBody=GetComponent<Rigidbody>();
		
		if(transform.childCount>0)
		{
			child=transform.GetChild(0).gameObject;
		}
		else
		{
			child=null;
		}
		
		if(child!=null)
		{
			startedWithChild=true;
			// The prefab's own child scale is saved so that Update and Reset can restore it.
			initialScale=child.transform.localScale;
		}
	}
	
	void Start ()
	{
	}
	
	public void Reset()
	{
		ReturnChild();
		
		life=0;
		// Example: a lifeTime of 1.5 with a variance of 0.15 gives a lifetime of about 1.35 to
		// 1.65.
		myLifeTime=lifeTime+RandomExt.Range(-lifeTimeVariance, lifeTimeVariance, false);
		if(rigidBody && zeroVelocityOnReset)
		{
			rigidBody.velocity=Vector3.zero;
			rigidBody.angularVelocity=Vector3.zero;		
		}
		if(resetScaleOnReset && child!=null)
		{
			child.transform.localScale=initialScale;
		}
	}
	
	public void Reset(ObjectPoolScript pool)
	{
		Reset();
		SetPool(pool);
	}
	
	public void Release()
	{
		Reset();
		
		if(fromPool!=null)
		{
			fromPool.ReleaseObject(gameObject);
		}
	}	
	
	// Update is called once per frame
	void Update ()
	{
		life+=Time.deltaTime;
		// Clamping keeps life at or below myLifeTime, so GetFadeOutT never goes above 1.
		life=Mathf.Clamp(life, 0.0f, myLifeTime);
	
		if(child!=null)
		{
			if(life>myLifeTime*fadeAfterPercent)
			{
				child.transform.localScale=Vector3.Lerp(initialScale, fadeOutScale, GetFadeOutT ());
			}
			else
			{
				child.transform.localScale=initialScale;
			}
		}
		
		if(life>=myLifeTime)
		{
			if(fromPool!=null)
			{
				fromPool.ReleaseObject(gameObject);
			}
			
			// A borrowed child is handed back when its life ends, even on a prefab built with a
			// child of its own. A child built into the prefab stays.
			if(!startedWithChild || returnChildTo!=null)
			{
				ReturnChild();
			}
			
			// Life restarts at zero, so an object with no pool starts a new cycle on the next
			// frame.
			life=0;
		}
	}
	
	public float GetFadeOutT()
	{
		if(life>myLifeTime*fadeAfterPercent)
		{
			// Example: a lifetime of 2, fadeAfterPercent 0.5 and easeOut 4 give (0.5/1)^4=0.0625
			// at life 1.5. The child shrinks slowly at first and fast near the end.
			return Mathf.Pow((life-myLifeTime*fadeAfterPercent)/(myLifeTime*(1.0f-fadeAfterPercent)) ,easeOut);
		}
		return 0;
	}
	
	public void SetPool(ObjectPoolScript pool)
	{
		fromPool=pool;
	}
	
	public void SetChild(GameObject newChild, GameObject previousParent, DebrisFinishedCallback finishedCallbackIn)
	{
		finishCallback=finishedCallbackIn;
		returnChildTo=previousParent;
		returnChildLocalPosition=newChild.transform.localPosition;
		returnChildLocalRotation=newChild.transform.localRotation;
		returnChildLocalScale=newChild.transform.localScale;
		// The child is reparented without keeping its world position, then zeroed, so it sits at
		// this object's origin. Its scale is kept and becomes the start point of the fade.
		newChild.transform.SetParent(transform, false);
		newChild.transform.localPosition=Vector3.zero;
		newChild.transform.localRotation=Quaternion.identity;
		child=newChild;
		initialScale=child.transform.localScale;
	}
	
	private void ReturnChild()
	{
		if(child!=null && returnChildTo!=null)
		{
			// Restoring the saved local values afterwards undoes any scaling done during the fade.
			child.transform.SetParent(returnChildTo.transform, true);
			child.transform.localPosition=returnChildLocalPosition;
			child.transform.localRotation=returnChildLocalRotation;
			child.transform.localScale=returnChildLocalScale;
			child=null;
			returnChildTo=null;
			finishCallback();
			finishCallback=null;
		}
	}
	public delegate void DebrisFinishedCallback();  
}
