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
}

// Anything with an alpha: widgets and panels.
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// No widget here is anchored (sizes are set directly), so there is nothing to refresh.
	public void UpdateAnchors() { }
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

	public void UpdateScale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }
}

// A panel's content that can be dragged; ResetPosition puts it back where it started.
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
	}
}

// Runs its onClick delegates when it receives "OnClick" (a press and release on it) while enabled.
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mEnabled = true;
	string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set { mEnabled = value; }
	}

	// The sprite shown while idle, set on the button's UISprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = GetComponentInChildren<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	public void OnClick()
	{
		if (!isEnabled || !gameObject.activeInHierarchy) return;
		EventDelegate.Execute(onClick);
	}
}

// Moves a value from its start to its end over duration (after delay), then calls onFinished once and
// switches itself off. Unscaled time by default, so UI moves while the game is paused.
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseInOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float tweenFactor;
	float delayLeft;

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(del));
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.delay = 0f;
		tween.delayLeft = 0f;
		tween.tweenFactor = 0f;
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
			Sample(1f);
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
		tweenFactor += duration > 0f ? delta / duration : 1f;
		bool finished = tweenFactor >= 1f || tweenFactor <= 0f;
		if (finished) tweenFactor = Mathf.Clamp01(tweenFactor);
		Sample(tweenFactor);
		if (finished)
		{
			// Off first, so a callback that starts this tween again keeps it running.
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	void Sample(float factor)
	{
		float v = Mathf.Clamp01(factor);
		if (method == Method.EaseInOut) v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(v);
	}

	protected abstract void OnUpdate(float factor);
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

	protected override void OnUpdate(float factor)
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

	protected override void OnUpdate(float factor)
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
