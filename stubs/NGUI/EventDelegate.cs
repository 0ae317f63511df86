// Stand-in for NGUI's EventDelegate (headless NGUI stand-in): a list entry that calls a Callback, or the method that an
// asset bound in the inspector (a target component and a method name, as the asset lists hold them; a parameter that the
// inspector left unset is passed as null, as NGUI passes it).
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
			System.Reflection.MethodInfo m = mTarget.GetType().GetMethod(mMethodName, System.Type.EmptyTypes);
			if (m != null) mCallback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), mTarget, m);
			else
			{
				m = System.Array.Find(mTarget.GetType().GetMethods(), x => x.Name == mMethodName);
				object[] args = new object[m.GetParameters().Length];
				mCallback = delegate { m.Invoke(mTarget, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); };
			}
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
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
