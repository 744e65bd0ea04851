/*
 * Holds a serializable list of GameObject and method-name pairs, and on Invoke sends that method
 * name as a Unity message to each GameObject in list order, with or without one argument. Because
 * DontRequireReceiver is used, no error is raised for a target that has no matching method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Signal {
    [SerializeField]
    protected List<SignalTarget> targets;
    /// <summary>
    /// Full name of T from Create&lt;T&gt;, or null from CreateVoid; Invoke passes any value
    /// without checking it.
    /// </summary>
    [SerializeField]
    protected string argType;

    public void Invoke() {
        foreach (SignalTarget target in targets) {
            target.gameObject.SendMessage(target.method, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Invoke(object value) {
        foreach (SignalTarget target in targets) {
            target.gameObject.SendMessage(target.method, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void AddTarget(GameObject gameObject, string method) {
        targets.Add(new SignalTarget(gameObject, method));
    }

    public static Signal CreateVoid() {
        Signal signal = new Signal();
        signal.targets = new List<SignalTarget>();
        signal.argType = null;
        return signal;
    }

    public static Signal Create<T>() {
        Signal signal = new Signal();
        signal.targets = new List<SignalTarget>();
        signal.argType = typeof(T).FullName;
        return signal;
    }
}
