using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the scene state machines (IntroScene, LoadingScene, StageManager).
/// Setting CurrentState leaves the old state and enters the new one. The handlers are the
/// subclass's methods named after the state value: "&lt;State&gt;Enter" and "&lt;State&gt;Exit" run
/// once (an IEnumerator one runs as a coroutine), "&lt;State&gt;Update" runs every frame while the
/// state is current. A missing handler is skipped. Setting the state it already has does nothing.
/// </summary>
public class StateMachineBase : MonoBehaviour
{
    /// <summary>
    /// Holds the state as any enum value, so each subclass uses its own enum: it takes any enum
    /// value, casts back to the subclass's enum, and compares with ==, != and Equals.
    /// </summary>
    public struct StateValue
    {
        Enum value;

        public static implicit operator StateValue(Enum state)
        {
            StateValue result;
            result.value = state;
            return result;
        }

        public static explicit operator Enum(StateValue state)
        {
            return state.value;
        }

        public static bool operator ==(StateValue a, StateValue b)
        {
            return Equals(a.value, b.value);
        }

        public static bool operator !=(StateValue a, StateValue b)
        {
            return !Equals(a.value, b.value);
        }

        public override bool Equals(object obj)
        {
            if (obj is StateValue)
            {
                obj = ((StateValue)obj).value;
            }
            return Equals(value, obj);
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            return value == null ? string.Empty : value.ToString();
        }
    }

    Enum _currentState;

    Action _stateUpdate;

    public StateValue CurrentState
    {
        get { return _currentState; }
        set { ChangeState((Enum)value); }
    }

    void ChangeState(Enum state)
    {
        if (state == null || state.Equals(_currentState))
        {
            return;
        }

        if (_currentState != null)
        {
            RunStateMethod(_currentState + "Exit");
        }

        _currentState = state;
        Debug.Log(GetType().Name + " state: " + state);

        MethodInfo update = FindStateMethod(state + "Update");
        _stateUpdate = (update == null) ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, update);

        RunStateMethod(state + "Enter");
    }

    void RunStateMethod(string name)
    {
        MethodInfo method = FindStateMethod(name);
        if (method == null)
        {
            return;
        }

        if (method.ReturnType == typeof(IEnumerator))
        {
            StartCoroutine(((Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), this, method))());
        }
        else
        {
            ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
        }
    }

    /// <summary>
    /// Finds a parameterless method of that name, public or not, on the subclass or its bases.
    /// </summary>
    MethodInfo FindStateMethod(string name)
    {
        for (Type type = GetType(); type != null && type != typeof(StateMachineBase); type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method != null)
            {
                return method;
            }
        }
        return null;
    }

    protected void Awake()
    {
        OnAwake();
    }

    protected void Start()
    {
        OnStart();
    }

    protected void Update()
    {
        OnUpdate();

        if (_stateUpdate != null)
        {
            _stateUpdate();
        }
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }
}
