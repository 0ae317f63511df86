// Stand-in for NGUI's EventDelegate (headless NGUI stand-in): a list entry that calls a Callback, or the method that an
// asset bound in the inspector (a target component and a method name, as the asset lists hold them).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;
	Callback mCallback;
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public bool isValid { get { return mCallback != null || mTarget != null; } }

	public void Set(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null && mTarget != null)
		{
			// A bound method's parameters take the values the inspector leaves them: an optional one its default, others none.
			MonoBehaviour target = mTarget;
			System.Reflection.MethodInfo m = Bound(target.GetType(), mMethodName);
			object[] args = System.Array.ConvertAll(m.GetParameters(), p => p.IsOptional ? p.DefaultValue : null);
			mCallback = delegate
			{
				try { m.Invoke(target, args); }
				catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			};
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	// The public void method of that name that the inspector offers a button.
	public static System.Reflection.MethodInfo Bound(System.Type type, string name)
	{
		foreach (System.Reflection.MethodInfo m in type.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			if (m.Name == name && m.ReturnType == typeof(void)) return m;
		return null;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		// A copy, so a callback may change the list.
		EventDelegate[] copy = list.ToArray();
		for (int i = 0; i < copy.Length; ++i)
		{
			EventDelegate del = copy[i];
			if (del == null) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i) if (list[i] != null && list[i].isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		return Add(list, callback);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].mCallback == callback) return list[i];
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Contains(ev)) list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].mCallback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
