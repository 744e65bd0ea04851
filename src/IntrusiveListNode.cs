/*
 * Unity component carrying unserialized previous and next links for IntrusiveList.
 */
using UnityEngine;

public class IntrusiveListNode<T> : MonoBehaviour where T : MonoBehaviour {
    [System.NonSerialized]
    public T previous;

    [System.NonSerialized]
    public T next;
}
