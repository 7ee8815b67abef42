/*
 * Keeps a single NGUI root scaler and, on Start, sets the root's manual width from its manual
 * height and the screen's aspect ratio times 16/9. Scaling is only updated when the width actually
 * changes, and the attribute lets this also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRootContentScalerScript : MonoBehaviour
{
    public static UIRootContentScalerScript instance {get; private set;}

    void Awake ()
    {
        if (instance != null)
        {
            Destroy (gameObject);
            return;
        }

        instance = this;
    }

	// Use this for initialization
	void Start ()
    {
        SetNGUIWidth();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void SetNGUIWidth ()
    {
        float aspect = (float)Screen.width / (float)Screen.height;
        int oldWidth = GetComponent<UIRoot>().manualWidth;
        // For example, a square screen (aspect 1) with manualHeight 900 gives a width of 1600.
        GetComponent<UIRoot>().manualWidth = Mathf.FloorToInt(GetComponent<UIRoot>().manualHeight * aspect * (16.0f / 9.0f));

        if (GetComponent<UIRoot>().manualWidth != oldWidth)
        {
            GetComponent<UIRoot>().UpdateScale();
        }
    }
}
