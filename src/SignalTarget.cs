/*
 * Serializable pairing of a GameObject with the method name Signal sends to it.
 */
using System;
using UnityEngine;

[Serializable]
public class SignalTarget
{
    public GameObject gameObject;
	public string method;

    public SignalTarget()
    {
    }

    public SignalTarget(GameObject _gameObject, string _method)
    {
        gameObject = _gameObject;
        method = _method;
    }
}
