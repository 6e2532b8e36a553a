// Stand-in for the GoKit tween library: tweens, their config and tweened properties, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class AbstractGoTween
{
	public object target { get; protected set; }
	public float duration { get; protected set; }
	public GoTweenState state { get; protected set; }
	protected Action<AbstractGoTween> onBeginHandler, onCompleteHandler;

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	/// <summary>Stops the tween where it is; onComplete does not fire.</summary>
	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.remove(this);
	}
}

public class GoTween : AbstractGoTween
{
	readonly GoTweenProperty[] props;
	readonly GoEaseType easeType;
	float elapsed;
	bool begun;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		props = config.props.ConvertAll(p => p.Copy()).ToArray();
		easeType = config.easeType;
		onBeginHandler = config.onBeginHandler;
		onCompleteHandler = config.onCompleteHandler;
	}

	/// <summary>Advances by dt; false once finished or when the target is gone.</summary>
	internal bool Step(float dt)
	{
		if (target == null || target is UnityEngine.Object o && o == null) return false;
		elapsed += dt;
		if (!begun)
		{
			begun = true;
			foreach (var p in props) p.Begin(target);
			onBeginHandler?.Invoke(this);
		}
		float t = duration > 0 ? elapsed / duration : 1;
		if (!(t < 1)) t = 1;
		float e = GoEase.Equations.Ease(easeType, t);
		foreach (var p in props) p.Apply(e);
		if (t < 1) return true;
		state = GoTweenState.Complete;
		onCompleteHandler?.Invoke(this);
		return false;
	}
}

/// <summary>One tweened member, found by name (property or field, public or not) when the tween begins.</summary>
class GoTweenProperty
{
	internal enum Kind { Float, Vector3, Vector3Y, Color, Quaternion }
	internal string name;
	internal Kind kind;
	internal object value;
	internal bool relative;
	object start, end;
	Func<object> get;
	Action<object> set;

	internal GoTweenProperty Copy() => (GoTweenProperty)MemberwiseClone();

	internal void Begin(object target)
	{
		if (target is Material m && name.StartsWith("_"))
		{
			get = () => m.GetColor(name);
			set = v => m.SetColor(name, (Color)v);
		}
		else
		{
			const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = target.GetType(); t != null && get == null; t = t.BaseType)
			{
				var pi = t.GetProperty(name, f);
				var fi = pi == null ? t.GetField(name, f) : null;
				if (pi != null) { get = () => pi.GetValue(target); set = v => pi.SetValue(target, v); }
				else if (fi != null) { get = () => fi.GetValue(target); set = v => fi.SetValue(target, v); }
			}
			if (get == null) throw new MissingMemberException(target.GetType().Name, name);
		}
		start = get();
		end = !relative ? value : kind switch
		{
			Kind.Float => (float)start + (float)value,
			Kind.Vector3 => (Vector3)start + (Vector3)value,
			Kind.Vector3Y => ((Vector3)start).y + (float)value,
			Kind.Color => (Color)start + (Color)value,
			_ => (object)((Quaternion)start * (Quaternion)value),
		};
	}

	internal void Apply(float e)
	{
		switch (kind)
		{
			case Kind.Float: set((float)start + ((float)end - (float)start) * e); break;
			case Kind.Vector3: set((Vector3)start + ((Vector3)end - (Vector3)start) * e); break;
			case Kind.Vector3Y:
				var v = (Vector3)get();
				float s = ((Vector3)start).y;
				v.y = s + ((float)end - s) * e;
				set(v);
				break;
			case Kind.Color: set((Color)start + ((Color)end - (Color)start) * e); break;
			default: set(Quaternion.Slerp((Quaternion)start, (Quaternion)end, e)); break;
		}
	}
}

public class GoTweenConfig
{
	internal readonly List<GoTweenProperty> props = new List<GoTweenProperty>();
	internal Action<AbstractGoTween> onBeginHandler, onCompleteHandler;
	public GoEaseType easeType = GoEaseType.Linear;

	GoTweenConfig add(string name, GoTweenProperty.Kind kind, object value, bool isRelative)
	{
		props.Add(new GoTweenProperty { name = name, kind = kind, value = value, relative = isRelative });
		return this;
	}

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) => add("position", GoTweenProperty.Kind.Vector3, endValue, isRelative);
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) => add("localPosition", GoTweenProperty.Kind.Vector3, endValue, isRelative);
	public GoTweenConfig rotation(Vector3 endEulers, bool isRelative = false) => rotation(Quaternion.Euler(endEulers), isRelative);
	public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false) => add("rotation", GoTweenProperty.Kind.Quaternion, endValue, isRelative);
	public GoTweenConfig localRotation(Vector3 endEulers, bool isRelative = false) => localRotation(Quaternion.Euler(endEulers), isRelative);
	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) => add("localRotation", GoTweenProperty.Kind.Quaternion, endValue, isRelative);
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => add("localScale", GoTweenProperty.Kind.Vector3, endValue, isRelative);
	public GoTweenConfig scale(float endValue, bool isRelative = false) => scale(new Vector3(endValue, endValue, endValue), isRelative);
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) => add(propertyName, GoTweenProperty.Kind.Float, endValue, isRelative);
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => add(propertyName, GoTweenProperty.Kind.Color, endValue, isRelative);
	/// <summary>Tweens only the y of a Vector3 member.</summary>
	public GoTweenConfig vector3YProp(string propertyName, float endValue, bool isRelative = false) => add(propertyName, GoTweenProperty.Kind.Vector3Y, endValue, isRelative);

	public GoTweenConfig onBegin(Action<AbstractGoTween> onBegin) { onBeginHandler = onBegin; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
}
