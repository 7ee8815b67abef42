// Stand-in for the NGUI UI library: a small working replacement written for this project, not NGUI's code.
// Widgets keep their state (text, sprite, colour, alpha, size); tweens really move position or alpha over
// time and run their finished callbacks; buttons run their onClick delegates when sent "OnClick".
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A callback kept in a list (onClick, onFinished): a C# delegate, or a target object and a method name
// (the form a copied prefab points at its own copy).
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback callback;

	public EventDelegate(Callback call) { callback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool isValid { get { return callback != null || (target != null && !string.IsNullOrEmpty(methodName)); } }

	public void Execute()
	{
		if (callback != null)
		{
			callback();
		}
		else if (target != null && !string.IsNullOrEmpty(methodName))
		{
			MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (m != null) m.Invoke(target, null);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		// A copy, so callbacks may change the list while it runs.
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback call)
	{
		list.Clear();
		return Add(list, call);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call)
	{
		EventDelegate d = new EventDelegate(call);
		list.Add(d);
		return d;
	}
}

// Anything with an alpha: widgets and panels. Anchored rects take their size from anchorTarget.
public abstract class UIRect : MonoBehaviour
{
	public Transform anchorTarget;

	public abstract float alpha { get; set; }

	// Alpha multiplied by the alphas of the rects above this one.
	public float finalAlpha
	{
		get
		{
			UIRect parent = transform.parent != null ? transform.parent.GetComponentInParent<UIRect>() : null;
			return parent != null ? alpha * parent.finalAlpha : alpha;
		}
	}

	public virtual void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// Stretches this widget over its anchor target: another widget, or the root's whole screen.
	public override void UpdateAnchors()
	{
		if (anchorTarget == null) return;
		UIWidget w = anchorTarget.GetComponent<UIWidget>();
		UIRoot r = anchorTarget.GetComponent<UIRoot>();
		if (w != null)
		{
			width = w.width;
			height = w.height;
		}
		else if (r != null)
		{
			width = r.activeWidth;
			height = r.activeHeight;
		}
	}

	protected virtual void Update()
	{
		UpdateAnchors();
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipOffset;
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}

// Scales its object so that manualHeight (or more, when the screen is narrower than manualWidth allows)
// virtual pixels span the screen's height.
public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;

	public int activeHeight
	{
		get
		{
			float aspect = (float)Screen.width / Screen.height;
			return aspect < (float)manualWidth / manualHeight ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
		}
	}

	public int activeWidth { get { return Mathf.RoundToInt(activeHeight * (float)Screen.width / Screen.height); } }

	public void UpdateScale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }
}

// A clipped panel's content that can be dragged; ResetPosition puts it back where it started.
public class UIScrollView : MonoBehaviour
{
	Vector3 startPosition;
	bool positioned;

	void Awake()
	{
		startPosition = transform.localPosition;
		positioned = true;
	}

	public void ResetPosition()
	{
		if (!positioned) Awake();
		transform.localPosition = startPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = Vector2.zero;
	}
}

// Runs its onClick delegates when it receives "OnClick" (a press and release on it) while enabled.
public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public GameObject tweenTarget;
	bool mEnabled = true;
	string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set { mEnabled = value; }
	}

	// The sprite shown while idle, set on the target's UISprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = (tweenTarget != null ? tweenTarget : gameObject).GetComponentInChildren<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	public void OnClick()
	{
		if (!isEnabled || !gameObject.activeInHierarchy) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

// Moves a value from its start to its end over duration (after delay), then calls onFinished once and
// switches itself off. Unscaled time by default, so UI moves while the game is paused.
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public float tweenFactor;
	float direction = 1f;
	float delayLeft;

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		delayLeft = delay;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		tweenFactor = direction > 0f ? 0f : 1f;
		delayLeft = delay;
		Sample(tweenFactor, false);
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.delay = 0f;
		tween.delayLeft = 0f;
		tween.tweenFactor = 0f;
		tween.direction = 1f;
		tween.onFinished.Clear();
		tween.enabled = true;
		return tween;
	}

	// A zero duration tween jumps to its end at once.
	protected void FinishBeginning()
	{
		delayLeft = delay;
		if (duration <= 0f)
		{
			Sample(1f, true);
			enabled = false;
		}
	}

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delayLeft > 0f)
		{
			delayLeft -= delta;
			if (delayLeft > 0f) return;
			delta = -delayLeft;
		}
		tweenFactor += (duration > 0f ? delta / duration : 1f) * direction;
		bool finished = false;
		if (style == Style.Loop)
		{
			if (tweenFactor > 1f) tweenFactor -= Mathf.Floor(tweenFactor);
		}
		else if (style == Style.PingPong)
		{
			if (tweenFactor > 1f) { tweenFactor = 2f - tweenFactor; direction = -1f; }
			else if (tweenFactor < 0f) { tweenFactor = -tweenFactor; direction = 1f; }
		}
		else if (tweenFactor >= 1f || tweenFactor <= 0f)
		{
			tweenFactor = Mathf.Clamp01(tweenFactor);
			finished = true;
		}
		Sample(tweenFactor, finished);
		if (finished)
		{
			// Off first, so a callback that starts this tween again keeps it running.
			enabled = false;
			current = this;
			EventDelegate.Execute(onFinished);
			current = null;
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); break;
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
			case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); break;
		}
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = tween.value;
		tween.to = pos;
		tween.FinishBeginning();
		return tween;
	}
}

// Fades the UIRect (widget or panel) on the same object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect rect;

	public float value
	{
		get
		{
			if (rect == null) rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : 1f;
		}
		set
		{
			if (rect == null) rect = GetComponent<UIRect>();
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		tween.delay = delay;
		tween.FinishBeginning();
		return tween;
	}
}
