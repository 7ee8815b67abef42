/*
 * Sends one form POST at a time through WWW and reports success to an optional callback with the
 * caller's context object. In the editor no request is made: the callback is called at once, with
 * success decided by network reachability.
 */
using System.Collections;
using UnityEngine;

public class WebBehaviourScript : MonoBehaviour
{
    public bool posting { get; private set; }

    WWW www;
    PostCallback callback;
    object context;


    void Awake ()
    {

    }

	void Start ()
    {
	
	}

	void Update ()
    {
	
	}

    public bool Post(string url, WWWForm form, PostCallback callback = null, object context = null)
    {
        // While a request is in flight, new posts are refused and the stored callback and context
        // are not replaced.
        if (posting)
        {
            return false;
        }
        
        this.callback = callback;
        this.context = context;

        if (!Application.isEditor)
        {
            // The coroutine runs up to its first yield right away, so posting is already true when
            // this returns.
            StartCoroutine(PostRoutine(url, form));
        }
        else
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("*Fake* Post success, url: " + url + ", form: " + form.data);
                }

                if (callback != null)
                {
                    callback(context, true);
                }
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("*Fake* Post failed, url: " + url + ", form: " + form.data + ", error: No Network");
                }

                if (callback != null)
                {
                    callback(context, false);
                }
            }
        }
        return true;
    }

    IEnumerator PostRoutine(string url, WWWForm form)
    {
        posting = true;
        www = new WWW(url, form);
        yield return www;
        posting = false;

        // An empty or null error counts as success.
        bool success = string.IsNullOrEmpty(www.error);
        if (success)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Post success, url: " + url + ", form: " + form.data);
            }
        }
        else if (Debug.isDebugBuild)
        {
            Debug.Log("Post failed, url: " + url + ", form: " + form.data + ", error: " + www.error);
        }

        if (callback != null)
        {
            callback(context, success);
        }

        // The WWW object is disposed only after the callback has run, so it is still usable inside
        // the callback.
        www.Dispose();
    }
}
