using UnityEngine;

// requires a Rigidbody component
// a HIngeJoint component. by default, it attaches the hinge to it's parent, which is assumed to have a Rigidbody

/*
	apply this to a cube, and link multiples together in a line, and it should act as a rope
	attach this to the top cube to something else, and it should make the rope.
	disable/enable the script to affect the springyness
*/
public class RopeScript : MonoBehaviour
{
	private Rigidbody rBody;
	private HingeJoint joint;

	public float spring = 20.0f, damp = 5.0f, limit = 15.0f;
	public float mass = 1.0f;
	public Vector3 axis = Vector3.forward;

	void Awake()
	{
		// Components are added in Awake, so the object must not already carry a Rigidbody or
		// HingeJoint.
		rBody = gameObject.AddComponent<Rigidbody>();
		joint = gameObject.AddComponent<HingeJoint>();
	}

	void Start()
	{
		// The parent must have a Rigidbody; without a parent this throws.
		joint.connectedBody = transform.parent.GetComponent<Rigidbody>();
		joint.axis = axis;

		joint.useSpring = true;
		// JointSpring and JointLimits are structs, so they are copied, changed and assigned back.
		JointSpring jointSpring = joint.spring;
		jointSpring.spring = spring;
		jointSpring.damper = damp;
		joint.spring = jointSpring;

		joint.useLimits = true;
		JointLimits jointLimits = joint.limits;
		// Limit is symmetric in degrees; 15 allows a swing from -15 to 15.
		jointLimits.min = -limit;
		jointLimits.max = limit;
		joint.limits = jointLimits;

		rBody.mass = mass;
	}

	void Update()
	{
	}
}
