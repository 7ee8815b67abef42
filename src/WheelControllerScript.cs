/*
 * Each physics step, copies the world position and rotation of a WheelCollider on the same
 * GameObject onto a separate visual object, so the drawn wheel follows the simulated wheel.
 */
using UnityEngine;

public class WheelControllerScript : MonoBehaviour
{
    public GameObject wheelVisual;

    public WheelCollider wheelCollider { get; private set; }


    void Awake ()
    {
        // A WheelCollider must be on the same GameObject, because ApplyLocalPositionToVisuals
        // reads its pose.
        wheelCollider = GetComponent<WheelCollider>();
    }

	void Start ()
    {
	
	}

	void Update ()
    {
	
	}

    void FixedUpdate ()
    {
        ApplyLocalPositionToVisuals();
    }

    void ApplyLocalPositionToVisuals ()
    {
        // With no visual assigned, there is nothing to move.
        if (!wheelVisual)
        {
            return;
        }

        Vector3 position;
        Quaternion rotation;
        wheelCollider.GetWorldPose(out position, out rotation);

        wheelVisual.transform.position = position;
        wheelVisual.transform.rotation = rotation;
    }
}
