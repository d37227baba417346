// Stand-in for the NGUI UI package's EventDelegate: a call of a method, named by a string, on a script
// (private methods included), as the inspector sets up buttons' onClick and tweens' onFinished.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField] MonoBehaviour m_target;
	[SerializeField] string m_methodName;

	public EventDelegate() { }
	public EventDelegate(MonoBehaviour target, string methodName) { m_target = target; m_methodName = methodName; }

	/// <summary>Calls the method; a destroyed target or a name that has no method does nothing.
	/// Returns whether the method ran.</summary>
	public bool Execute()
	{
		if (m_target == null || string.IsNullOrEmpty(m_methodName)) return false;
		MethodInfo m = Engine.FindMethod(m_target.GetType(), m_methodName);
		if (m == null || m.GetParameters().Length != 0) return false;
		Engine.Call(m_target, m, null);
		return true;
	}

	/// <summary>Runs every delegate of the list, in order (a copy, so a delegate may change the list).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null) d.Execute();
	}

	/// <summary>Same target and method name.</summary>
	internal bool Matches(EventDelegate other)
	{
		return other != null && ReferenceEquals(other.m_target, m_target) && other.m_methodName == m_methodName;
	}
}
