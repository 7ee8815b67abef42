using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves, turns and scales its object over time. Each of the three runs on its own, with its own
/// delay, time and easing; a new one replaces the running one of its kind. Finished callbacks run
/// once, when none of the three is running any more.
/// </summary>
public class MovementScript : MonoBehaviour
{
	public enum EMode
	{
		Time,
		SmoothStepTime,
	}

	public enum EArcMode
	{
		Pow,
	}

	enum EChannel
	{
		Position,
		Rotation,
		Scale,
	}

	// One running change. The start is read when the delay is over, so a delayed move starts
	// from wherever the object is then. Serializable, so each copy of an object gets its own.
	[System.Serializable]
	class Track
	{
		public EChannel channel;
		public bool active;
		public bool started;
		public bool local;
		public EMode mode;
		public float time;
		public float delay;
		public float elapsed;
		public Vector3 from;
		public Vector3 to;
		public Quaternion fromRotation;
		public Quaternion toRotation;
		public Vector3 arcOffset;
		public float arcPower;
	}

	Track position = new Track { channel = EChannel.Position };
	Track rotation = new Track { channel = EChannel.Rotation };
	Track scale = new Track { channel = EChannel.Scale };
	List<System.Action> finishedCallbacks = new List<System.Action>();

	public bool moving
	{
		get { return position.active || rotation.active || scale.active; }
	}

	public Vector3 localPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public Quaternion localRotation
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	public Vector3 localScale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	void Update()
	{
		Step(position);
		Step(rotation);
		Step(scale);
		if (!moving && finishedCallbacks.Count > 0)
		{
			// Copied first, since a callback may start new movement and add callbacks of its own.
			List<System.Action> callbacks = new List<System.Action>(finishedCallbacks);
			finishedCallbacks.Clear();
			callbacks.ForEach(callback => callback());
		}
	}

	public void MoveTo(Vector3 target, bool local, EMode mode, float time, float delay = 0f)
	{
		Begin(position, local, mode, time, delay);
		position.to = target;
		position.arcOffset = Vector3.zero;
	}

	public void RotateTo(Quaternion target, bool local, EMode mode, float time, float delay = 0f)
	{
		Begin(rotation, local, mode, time, delay);
		rotation.toRotation = target;
	}

	public void ScaleTo(Vector3 target, bool local, EMode mode, float time, float delay = 0f)
	{
		Begin(scale, local, mode, time, delay);
		scale.to = target;
	}

	/// <summary>
	/// Lifts the last MoveTo along an arc: offset times 1 - |2t - 1|^power, so it is 0 at both ends
	/// and the full offset halfway, e.g. power 2 gives 0.75 of it at a quarter of the way.
	/// </summary>
	public void AddArcToMove(Vector3 offset, EArcMode arcMode, float power = 2f)
	{
		position.arcOffset = offset;
		position.arcPower = power;
	}

	// Runs once when all movement now running or added before it ends.
	public void AddFinishedCallback(System.Action callback)
	{
		finishedCallbacks.Add(callback);
	}

	// Stops where it is; pending callbacks are dropped without being called.
	public void CancelAllMovement()
	{
		position.active = rotation.active = scale.active = false;
		finishedCallbacks.Clear();
	}

	void Begin(Track track, bool local, EMode mode, float time, float delay)
	{
		track.active = true;
		track.started = false;
		track.local = local;
		track.mode = mode;
		track.time = time;
		track.delay = delay;
		track.elapsed = 0f;
	}

	void Step(Track track)
	{
		if (!track.active)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		if (track.delay > 0f)
		{
			track.delay -= deltaTime;
			if (track.delay > 0f)
			{
				return;
			}
			// The part of the frame left after the delay counts toward the movement.
			deltaTime = -track.delay;
		}
		if (!track.started)
		{
			track.started = true;
			track.from = track.channel == EChannel.Position ? (track.local ? transform.localPosition : transform.position) : GetScale(track.local);
			track.fromRotation = track.local ? transform.localRotation : transform.rotation;
		}
		track.elapsed += deltaTime;
		float t = track.time > 0f ? Mathf.Clamp01(track.elapsed / track.time) : 1f;
		float eased = track.mode == EMode.SmoothStepTime ? Mathf.SmoothStep(0f, 1f, t) : t;
		switch (track.channel)
		{
		case EChannel.Position:
			Vector3 point = Vector3.Lerp(track.from, track.to, eased) + track.arcOffset * (1f - Mathf.Pow(Mathf.Abs(2f * eased - 1f), track.arcPower));
			if (track.local)
			{
				transform.localPosition = point;
			}
			else
			{
				transform.position = point;
			}
			break;
		case EChannel.Rotation:
			Quaternion turn = Quaternion.Slerp(track.fromRotation, track.toRotation, eased);
			if (track.local)
			{
				transform.localRotation = turn;
			}
			else
			{
				transform.rotation = turn;
			}
			break;
		case EChannel.Scale:
			SetScale(Vector3.Lerp(track.from, track.to, eased), track.local);
			break;
		}
		if (t >= 1f)
		{
			track.active = false;
		}
	}

	// World scale is the local scale times the parent's world scale.
	Vector3 GetScale(bool local)
	{
		return local ? transform.localScale : transform.lossyScale;
	}

	void SetScale(Vector3 value, bool local)
	{
		Vector3 parentScale = (local || !transform.parent) ? Vector3.one : transform.parent.lossyScale;
		transform.localScale = new Vector3(value.x / parentScale.x, value.y / parentScale.y, value.z / parentScale.z);
	}
}
