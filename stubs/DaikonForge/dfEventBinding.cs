// Stand-in for Daikon Forge GUI (global namespace): event bindings (a component's event, by name, runs a target's method, by name) and member references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

/// <summary>A component and the name of one of its members (event, method, field or property), as set in the inspector.</summary>
[System.Serializable]
public class dfComponentMemberInfo
{
	public Component Component;
	public string MemberName;

	public bool IsValid
	{
		get { return Component != null && !string.IsNullOrEmpty(MemberName) && FindMember() != null; }
	}

	internal MemberInfo FindMember()
	{
		if (Component == null || string.IsNullOrEmpty(MemberName))
			return null;
		for (Type t = Component.GetType(); t != null && t != typeof(object); t = t.BaseType)
		{
			MemberInfo[] found = t.GetMember(MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (found.Length > 0)
				return found[0];
		}
		return null;
	}

	internal Type GetMemberType()
	{
		MemberInfo m = FindMember();
		if (m is PropertyInfo)
			return ((PropertyInfo)m).PropertyType;
		if (m is FieldInfo)
			return ((FieldInfo)m).FieldType;
		return null;
	}

	internal void SetValue(object value)
	{
		MemberInfo m = FindMember();
		if (m is PropertyInfo)
			((PropertyInfo)m).SetValue(Component, ConvertTo(value, ((PropertyInfo)m).PropertyType), null);
		else if (m is FieldInfo)
			((FieldInfo)m).SetValue(Component, ConvertTo(value, ((FieldInfo)m).FieldType));
	}

	private static object ConvertTo(object value, Type type)
	{
		if (value == null || type.IsInstanceOfType(value))
			return value;
		if (value is Vector3 && type == typeof(Vector2))
			return (Vector2)(Vector3)value;
		if (value is Vector2 && type == typeof(Vector3))
			return (Vector3)(Vector2)value;
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			return System.Convert.ChangeType(value, type);
		return value;
	}

	public override string ToString()
	{
		return (Component != null ? Component.GetType().Name : "(none)") + "." + MemberName;
	}
}

/// <summary>
/// Binds DataSource's event (e.g. a button's Click) to DataTarget's method (e.g. LogoRotateTweens.PlayButtonPressed) while
/// enabled. The method may take no argument, the event's arguments, or one of them; an IEnumerator result runs as a coroutine.
/// </summary>
public class dfEventBinding : MonoBehaviour
{
	public dfComponentMemberInfo DataSource;
	public dfComponentMemberInfo DataTarget;

	[NonSerialized] private Delegate handler;
	[NonSerialized] private EventInfo boundEvent;
	[NonSerialized] private Component boundSource;

	private void OnEnable()
	{
		Bind();
	}

	private void Start()
	{
		Bind();
	}

	private void OnDisable()
	{
		Unbind();
	}

	public void Bind()
	{
		if (handler != null || DataSource == null || DataTarget == null || DataSource.Component == null || DataTarget.Component == null)
			return;
		EventInfo ev = DataSource.FindMember() as EventInfo;
		if (ev == null)
		{
			Debug.LogError("[DaikonForge] dfEventBinding on " + name + ": no event " + DataSource);
			return;
		}
		MethodInfo invoke = ev.EventHandlerType.GetMethod("Invoke");
		List<ParameterExpression> parameters = new List<ParameterExpression>();
		List<Expression> boxed = new List<Expression>();
		foreach (ParameterInfo p in invoke.GetParameters())
		{
			ParameterExpression pe = Expression.Parameter(p.ParameterType, p.Name);
			parameters.Add(pe);
			boxed.Add(Expression.Convert(pe, typeof(object)));
		}
		MethodInfo relay = typeof(dfEventBinding).GetMethod("Relay", BindingFlags.Instance | BindingFlags.NonPublic);
		Expression body = Expression.Call(Expression.Constant(this), relay, Expression.NewArrayInit(typeof(object), boxed));
		handler = Expression.Lambda(ev.EventHandlerType, body, parameters).Compile();
		ev.AddEventHandler(DataSource.Component, handler);
		boundEvent = ev;
		boundSource = DataSource.Component;
	}

	public void Unbind()
	{
		if (handler == null)
			return;
		if (boundSource != null)
			boundEvent.RemoveEventHandler(boundSource, handler);
		handler = null;
		boundEvent = null;
		boundSource = null;
	}

	private void Relay(object[] args)
	{
		if (DataTarget == null || DataTarget.Component == null)
			return;
		if (!dfInvoker.Invoke(DataTarget.Component, DataTarget.MemberName, args))
			Debug.LogError("[DaikonForge] dfEventBinding on " + name + ": no method " + DataTarget + " fits the event " + DataSource);
	}
}

/// <summary>Calls a method by name with the arguments its parameters fit (all of them, one of them, or none).</summary>
internal static class dfInvoker
{
	internal static bool Invoke(object target, string methodName, object[] args)
	{
		MethodInfo method = null;
		object[] pass = null;
		List<MethodInfo> candidates = new List<MethodInfo>();
		for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodName && !m.IsGenericMethodDefinition)
					candidates.Add(m);
		}
		foreach (MethodInfo m in candidates)
			if (Fits(m.GetParameters(), args))
			{
				method = m;
				pass = args;
				break;
			}
		if (method == null)
			foreach (MethodInfo m in candidates)
				if (m.GetParameters().Length == 0)
				{
					method = m;
					pass = null;
					break;
				}
		if (method == null)
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != 1)
					continue;
				foreach (object a in args)
					if (a != null && ps[0].ParameterType.IsInstanceOfType(a))
					{
						method = m;
						pass = new object[] { a };
						break;
					}
				if (method != null)
					break;
			}
		if (method == null)
			return false;
		object result;
		try
		{
			result = method.Invoke(target, pass);
		}
		catch (TargetInvocationException e)
		{
			Exception inner = e.InnerException ?? e;
			Debug.LogError(inner.GetType().Name + ": " + inner.Message + " (in " + target.GetType().Name + "." + methodName + ")\n" + inner.StackTrace);
			return true;
		}
		if (result is IEnumerator && target is MonoBehaviour)
			((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
		return true;
	}

	private static bool Fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length || ps.Length == 0)
			return false;
		for (int i = 0; i < ps.Length; i++)
		{
			Type pt = ps[i].ParameterType;
			if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i]))
				return false;
		}
		return true;
	}
}
