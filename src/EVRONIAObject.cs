using System;
using System.Threading;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

/// <summary>
/// Base of every view. Unity's Awake/Start run onAwake/onStart; the owner runs create(context) and
/// retire(destroy), which call onCreate/onRetire. It also carries the context object, event
/// wrappers over LGEventManager, logging and localization, show/hide and hierarchy helpers, prefab
/// instantiation through getPrefab(), and the move/scale/alpha/rotate tweens.
/// </summary>
public class EVRONIAObject : SELSALIO.EVRONIATweenBase
{
	private static long s_uniqueCount = 0;

	protected long		m_uniqueId;
	protected string	m_uniqueName;
	protected object	m_context;

	private bool		m_awake;
	private bool		m_started;
	private bool		m_create;
	private bool		m_retire;

	// Tween callbacks, called with this object; they are read when they fire and stay set.
	public Action<EVRONIAObject> onMoveBegin;
	public Action<EVRONIAObject> onMoveEnd;
	public Action<EVRONIAObject> onScaleBegin;
	public Action<EVRONIAObject> onScaleEnd;
	public Action<EVRONIAObject> onAlphaEnd;
	public Action<EVRONIAObject> onRotateBegin;
	public Action<EVRONIAObject> onRotateEnd;

	public EVRONIAObject()
	{
		m_uniqueId = Interlocked.Increment(ref s_uniqueCount);
		m_uniqueName = GetType().Name + "#" + m_uniqueId.ToString();
	}

	//-----------------------------------------------------------------
	// lifecycle

	void Awake()
	{
		awake();
	}

	void Start()
	{
		awake();
		m_started = true;
		onStart();
	}

	// A destroyed object retires, so it leaves no signed events or schedules behind.
	void OnDestroy()
	{
		retire(false);
	}

	// Runs once; create() runs it too, for an object that Unity has not woken yet (inactive).
	private void awake()
	{
		if (m_awake)
			return;

		m_awake = true;
		onAwake();
		onAwake(this);
	}

	protected virtual void onAwake()
	{
	}

	// Called with this object once it is awake; a layout calls its scene's with itself.
	public virtual void onAwake(EVRONIAObject o)
	{
	}

	protected virtual void onStart()
	{
	}

	protected virtual void onCreate()
	{
	}

	protected virtual void onRetire()
	{
	}

	// The context set before (construct, context(object)) is kept.
	public void create()
	{
		awake();
		m_create = true;
		m_retire = false;
		onCreate();
	}

	public void create(object context)
	{
		m_context = context;
		create();
	}

	public void retire()
	{
		retire(false);
	}

	// onRetire runs once per create; destroy also destroys the GameObject.
	public void retire(bool destroy)
	{
		bool created = m_create;
		m_create = false;
		m_retire = true;
		if (created)
			onRetire();

		eventUnsignAll();
		eventUnscheduleAll();

		if (destroy)
			Destroy(gameObject);
	}

	public bool isAwake()
	{
		return m_awake;
	}

	public bool isStarted()
	{
		return m_started;
	}

	public bool isCreate()
	{
		return m_create;
	}

	public bool isRetire()
	{
		return m_retire;
	}

	public object context()
	{
		return m_context;
	}

	public void context(object context)
	{
		m_context = context;
	}

	public long uniqueId()
	{
		return m_uniqueId;
	}

	public string uniqueName()
	{
		return m_uniqueName;
	}

	public string className()
	{
		return GetType().Name;
	}

	//-----------------------------------------------------------------
	// events: this object is sender and receiver; without a manager nothing is signed or sent

	public bool eventSign(string name, Action<LGEvent> action)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null && manager.eventSign(this, name, action);
	}

	public bool eventUnsign(string name, Action<LGEvent> action)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null && manager.eventUnsign(this, name, action);
	}

	public long eventUnsignAll()
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null ? manager.eventUnsignAll(this) : 0;
	}

	public LGEvent eventSend(string name)
	{
		return eventSend(name, null, 0);
	}

	public LGEvent eventSend(string name, object data)
	{
		return eventSend(name, data, 0);
	}

	public LGEvent eventSend(string name, object data, long error)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null ? manager.eventSend(this, name, data, error) : null;
	}

	// Delivered on the manager's next update instead of now.
	public LGEvent eventDelay(string name, object data, long error)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null ? manager.eventDelay(this, name, data, error) : null;
	}

	// count < 1 repeats for ever; the first send comes after delay ms, the next every period ms.
	public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null ? manager.eventSchedule(this, name, count, period, delay, data) : null;
	}

	// Owned by the manager, so it outlives this object's retire; a repeat call restarts it.
	public LGEventSchedule eventScheduleGlobal(string name, long count, long period, long delay, object data)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null ? manager.eventSchedule(null, name, count, period, delay, data) : null;
	}

	public bool eventUnschedule(string name)
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null && manager.eventUnschedule(this, name);
	}

	public long eventUnscheduleAll()
	{
		LGEventManager manager = LGEventManager.manager();
		return manager != null ? manager.eventUnscheduleAll(this) : 0;
	}

	// An event name private to this object.
	public string uniqueEvent(string name)
	{
		return m_uniqueName + "/" + name;
	}

	//-----------------------------------------------------------------
	// logging and localization

	private string logText(string msg, string color)
	{
		string text = "[" + m_uniqueName + "] " + msg;
		if (string.IsNullOrEmpty(color))
			return text;
		return "<color=" + color + ">" + text + "</color>";
	}

	public void logMsg(string msg, string color = null)
	{
		UnityEngine.Debug.Log(logText(msg, color));
	}

	public void logWrn(string msg, string color = null)
	{
		UnityEngine.Debug.LogWarning(logText(msg, color));
	}

	public void logErr(string msg, string color = null)
	{
		UnityEngine.Debug.LogError(logText(msg, color));
	}

	// Without a fallback a missing key shows as the key itself.
	public string localizable(string key, string def = null)
	{
		return LGLocalizator.text(key, def != null ? def : key);
	}

	//-----------------------------------------------------------------
	// view and hierarchy

	public virtual void show()
	{
		gameObject.SetActive(true);
	}

	public virtual void hide()
	{
		gameObject.SetActive(false);
	}

	public bool isShow()
	{
		return gameObject.activeSelf;
	}

	public void bringToFront()
	{
		transform.SetAsLastSibling();
	}

	// Draws v above its siblings at every level up to this object. A view from elsewhere is
	// moved under this object first, keeping its place on screen.
	public virtual void bringSubviewToFront(GameObject v)
	{
		if (v == null || v == gameObject)
			return;

		Transform top = v.transform;
		while (top != null && top.parent != transform)
			top = top.parent;
		if (top == null)
		{
			v.transform.SetParent(transform, true);
			top = v.transform;
		}

		for (Transform t = v.transform; t != top; t = t.parent)
			t.SetAsLastSibling();
		top.SetAsLastSibling();
	}

	public void bringSubviewToFront(EVRONIAObject v)
	{
		if (v != null)
			bringSubviewToFront(v.gameObject);
	}

	// The child view goes away with its GameObject (it retires in OnDestroy).
	public void removeChild(EVRONIAObject v)
	{
		if (v != null)
			Destroy(v.gameObject);
	}

	// Without a name: the component on this object or below it; with one: on the nearest descendant so named that has it.
	public T find<T>(string name = null)
	{
		if (name == null)
			return GetComponentInChildren<T>(true);

		Transform t = findChild(transform, name, x => x.GetComponent<T>() != null);
		return t != null ? t.GetComponent<T>() : default(T);
	}

	// Every such component on this object and below it, inactive ones too.
	public T[] finds<T>()
	{
		return GetComponentsInChildren<T>(true);
	}

	// Like find, but when nothing below this object has the name, searches below each parent.
	public T findInParent<T>(string name)
	{
		for (Transform p = transform; p != null; p = p.parent)
		{
			Transform t = findChild(p, name);
			if (t != null)
				return t.GetComponent<T>();
		}
		return default(T);
	}

	// Direct children first, then deeper, including inactive ones; with fits, only a child it takes.
	private static Transform findChild(Transform parent, string name, Func<Transform, bool> fits = null)
	{
		Transform found = parent.Find(name);
		if (found != null && fits != null && !fits(found))
		{
			found = null;
			for (int i = 0; found == null && i < parent.childCount; i++)
				if (parent.GetChild(i).name == name && fits(parent.GetChild(i)))
					found = parent.GetChild(i);
		}
		for (int i = 0; found == null && i < parent.childCount; i++)
			found = findChild(parent.GetChild(i), name, fits);
		return found;
	}

	public float x()
	{
		return transform.localPosition.x;
	}

	public float y()
	{
		return transform.localPosition.y;
	}

	public float rotation()
	{
		return transform.localEulerAngles.z;
	}

	public static float cast_float(int value)
	{
		return value;
	}

	//-----------------------------------------------------------------
	// prefab

	protected virtual GameObject getPrefab()
	{
		return gameObject;
	}

	public GameObject instantiate()
	{
		GameObject prefab = getPrefab();
		if (prefab == null)
		{
			logErr("instantiate: no prefab for this device", "red");
			return null;
		}
		return Instantiate(prefab);
	}

	// The copy keeps its local layout under parent; returns its T component.
	public T instantiate<T>(Transform parent)
	{
		GameObject copy = instantiate();
		if (copy == null)
			return default(T);

		copy.transform.SetParent(parent, false);
		return copy.GetComponent<T>();
	}

	//-----------------------------------------------------------------
	// tweens: local position, local scale, CanvasGroup alpha and z angle. A new tween replaces the
	// running one of its kind; time 0 without delay applies the target at once.

	private static float mix(float from, float to, float t)
	{
		return t >= 1f ? to : from + (to - from) * t;
	}

	public void moveTo(float x, float y, float time = 0f, float delay = 0f, Method method = Method.Linear)
	{
		Vector3 from = Vector3.zero;
		tweenRun("move", new Tween {
			m_time = time, m_delay = delay, m_method = method,
			m_start = () => from = transform.localPosition,
			m_apply = t => transform.localPosition = new Vector3(mix(from.x, x, t), mix(from.y, y, t), from.z),
			m_begin = () => onMoveBegin?.Invoke(this),
			m_end = () => onMoveEnd?.Invoke(this) });
	}

	// By dx, dy from where the object is now.
	public void move(float dx, float dy, float time, float delay)
	{
		Vector3 p = transform.localPosition;
		moveTo(p.x + dx, p.y + dy, time, delay);
	}

	public void scaleTo(float sx, float sy, float time = 0f, float delay = 0f, Method method = Method.Linear)
	{
		Vector3 from = Vector3.one;
		tweenRun("scale", new Tween {
			m_time = time, m_delay = delay, m_method = method,
			m_start = () => from = transform.localScale,
			m_apply = t => transform.localScale = new Vector3(mix(from.x, sx, t), mix(from.y, sy, t), from.z),
			m_begin = () => onScaleBegin?.Invoke(this),
			m_end = () => onScaleEnd?.Invoke(this) });
	}

	// Fades the whole view through its CanvasGroup (added when missing).
	public void alphaTo(float alpha, float time, float delay = 0f)
	{
		RectTransform rt = (RectTransform)transform;
		float from = 1f;
		tweenRun("alpha", new Tween {
			m_time = time, m_delay = delay, m_method = Method.Linear,
			m_start = () => from = rt.getAlpha(),
			m_apply = t => rt.setAlpha(mix(from, alpha, t)),
			m_end = () => onAlphaEnd?.Invoke(this) });
	}

	// Turns to the z angle in degrees, the short way round.
	public void rotateTo(float angle, float time = 0f, float delay = 0f, Method method = Method.Linear)
	{
		float from = 0f;
		float turn = 0f;
		tweenRun("rotate", new Tween {
			m_time = time, m_delay = delay, m_method = method,
			m_start = () => {
				from = transform.localEulerAngles.z;
				turn = ((angle - from) % 360f + 540f) % 360f - 180f;
			},
			m_apply = t => {
				Vector3 e = transform.localEulerAngles;
				transform.localEulerAngles = new Vector3(e.x, e.y, t >= 1f ? angle : from + turn * t);
			},
			m_begin = () => onRotateBegin?.Invoke(this),
			m_end = () => onRotateEnd?.Invoke(this) });
	}

	public void rotate2(float angle, float time, float delay)
	{
		rotateTo(angle, time, delay);
	}
}
