// Stand-in for the iTween tweening library (plain stand-in; tweens run on game time, linearly, and send their callbacks by name).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Accepted and ignored: every tween runs linearly.
	public enum EaseType
	{
		linear,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutQuad,
	}

	private string kind;
	private Hashtable args;
	private float time;
	private float delay;
	private float clock;
	private bool local;
	private bool running;
	private bool done;
	private Vector3 from;
	private Vector3 to;
	private Quaternion rotFrom;
	private Quaternion rotTo;
	private float moved;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "moveby", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, "punchscale", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotateby", args); }
	public static void LookTo(GameObject target, Hashtable args) { Launch(target, "look", args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }

	// Removes every tween on the object, without callbacks.
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Kill();
	}

	private static void Launch(GameObject target, string kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = args.ContainsKey("time") ? Number(args["time"]) : 1f;
		tween.delay = args.ContainsKey("delay") ? Number(args["delay"]) : 0f;
		tween.local = args.ContainsKey("islocal") && (bool)args["islocal"];
	}

	private static float Number(object value)
	{
		return Convert.ToSingle(value);
	}

	private void Kill()
	{
		done = true;
		Destroy(this);
	}

	private void Update()
	{
		if (done)
			return;
		clock += Time.deltaTime;
		if (clock < delay)
			return;
		if (!running)
			Begin();

		float percent = time > 0f ? (clock - delay) / time : 1f;
		if (percent < 1f)
		{
			Step(percent);
			return;
		}
		Step(1f);

		string loop = args.ContainsKey("looptype") ? args["looptype"].ToString() : "none";
		if (loop == "pingPong")
		{
			Vector3 v = from;
			from = to;
			to = v;
			Quaternion q = rotFrom;
			rotFrom = rotTo;
			rotTo = q;
		}
		if (loop == "loop" || loop == "pingPong")
		{
			clock = delay;
			return;
		}
		Kill();
		Send("oncomplete", args["oncompleteparams"]);
	}

	// Takes the start values when the delay is over; a running tween of the same kind on this
	// object gives way to the new one.
	private void Begin()
	{
		running = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.running && !other.done && other.kind == kind)
				other.Kill();
		}

		Transform t = transform;
		switch (kind)
		{
			case "move":
				from = local ? t.localPosition : t.position;
				to = Target("position", from);
				break;
			case "moveby":
				to = t.rotation * Target("amount", Vector3.zero);
				break;
			case "scale":
				from = t.localScale;
				to = Target("scale", from);
				break;
			case "punchscale":
				from = t.localScale;
				to = Target("amount", Vector3.zero);
				break;
			case "rotate":
				rotFrom = local ? t.localRotation : t.rotation;
				rotTo = Quaternion.Euler(Target("rotation", rotFrom.eulerAngles));
				break;
			case "rotateby":
				rotFrom = t.localRotation;
				to = Target("amount", Vector3.zero) * 360f;
				break;
			case "look":
				local = false;
				rotFrom = t.rotation;
				rotTo = Quaternion.LookRotation((Vector3)args["looktarget"] - t.position);
				break;
			case "value":
				from.x = Number(args["from"]);
				to.x = Number(args["to"]);
				break;
		}
		Send("onstart", args["onstartparams"]);
	}

	// The vector under key (or start), with any x, y or z keys put in its place.
	private Vector3 Target(string key, Vector3 start)
	{
		Vector3 v = args.ContainsKey(key) ? (Vector3)args[key] : start;
		if (args.ContainsKey("x"))
			v.x = Number(args["x"]);
		if (args.ContainsKey("y"))
			v.y = Number(args["y"]);
		if (args.ContainsKey("z"))
			v.z = Number(args["z"]);
		return v;
	}

	private void Step(float percent)
	{
		Transform t = transform;
		switch (kind)
		{
			case "moveby":
				// Adds its share of the amount, so others may move the object meanwhile.
				t.position += to * (percent - moved);
				moved = percent;
				break;
			case "move":
				Vector3 pos = Vector3.Lerp(from, to, percent);
				if (local)
					t.localPosition = pos;
				else
					t.position = pos;
				break;
			case "scale":
				t.localScale = Vector3.Lerp(from, to, percent);
				break;
			case "punchscale":
				// A shake that dies away and ends on the starting scale.
				t.localScale = from + to * (Mathf.Sin(percent * Mathf.PI * 4f) * (1f - percent));
				break;
			case "rotate":
			case "look":
				Quaternion rot = Quaternion.Slerp(rotFrom, rotTo, percent);
				if (local)
					t.localRotation = rot;
				else
					t.rotation = rot;
				break;
			case "rotateby":
				t.localRotation = rotFrom * Quaternion.Euler(to * percent);
				break;
		}

		// ValueTo sends its current value; the other tweens send their onupdateparams.
		if (kind == "value")
			Send("onupdate", Mathf.Lerp(from.x, to.x, percent));
		else
			Send("onupdate", args["onupdateparams"]);
	}

	// Sends the method named under key to the object under key + "target" (default: this one).
	private void Send(string key, object value)
	{
		if (!args.ContainsKey(key))
			return;
		GameObject target = args.ContainsKey(key + "target") ? (GameObject)args[key + "target"] : gameObject;
		if (target != null)
			target.SendMessage((string)args[key], value, SendMessageOptions.DontRequireReceiver);
	}

	public static float PathLength(Vector3[] path)
	{
		Vector3[] points = Controls(path);
		int steps = path.Length * 20;
		float length = 0f;
		Vector3 prev = Interpolate(points, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 next = Interpolate(points, (float)i / steps);
			length += Vector3.Distance(prev, next);
			prev = next;
		}
		return length;
	}

	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		return Interpolate(Controls(path), percent);
	}

	// The path with one control point added at each end: mirrored ends for an open path, the
	// wrapped neighbours for a closed one (last point equal to the first).
	private static Vector3[] Controls(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] points = new Vector3[n + 2];
		Array.Copy(path, 0, points, 1, n);
		if (path[0] == path[n - 1])
		{
			points[0] = path[n - 2];
			points[n + 1] = path[1];
		}
		else
		{
			points[0] = path[0] + (path[0] - path[1]);
			points[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		}
		return points;
	}

	// Catmull-Rom spline through the points, percent 0..1 along the whole path.
	private static Vector3 Interpolate(Vector3[] points, float percent)
	{
		int sections = points.Length - 3;
		int i = Mathf.Clamp(Mathf.FloorToInt(percent * sections), 0, sections - 1);
		float u = percent * sections - i;
		Vector3 a = points[i], b = points[i + 1], c = points[i + 2], d = points[i + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
