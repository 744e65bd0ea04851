using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Links live in the nodes, so a node can be in only one IntrusiveList at a time. Add overwrites
/// its links.
/// </summary>
public class IntrusiveList<T> : ICollection, IEnumerable, ICollection<T>, IEnumerable<T> where T : IntrusiveListNode<T> {
	
    /**
     * Holds the first node in the list.
     */
    protected T head;

    /**
     * Holds the last node in the list.
     */
    protected T tail;

    /**
     * Holds the number of nodes in the list.
     */
    protected int size;

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

	/**
     * Gets the number of elements in the list.
     */
    public int Count {
        get {
            return size;
        }
    }

    /**
     * Gets whether or not the list is thread safe.
     */
    public bool IsSynchronized {
        get {
            return false;
        }
    }

    /**
     * Gets the synchronization root; the list has none.
     */
    public object SyncRoot {
        get {
            return null;
        }
    }

    /**
     * Gets whether or not the list is read only.
     */
    public bool IsReadOnly {
        get {
            return false;
        }
    }

    /**
     * Gets the first node in the list.
     */
    public T Head {
        get {
            return head;
        }
    }

    /**
     * Gets the last node in the list.
     */
    public T Tail {
        get {
            return tail;
        }
    }

    /**
     * Adds a node to the end of the list.
     */
    public void Add(T item) {
        if (null == head) {
            tail = head = item;
            item.previous = item.next = null;
        }
        else {
            tail.next = item;
            item.previous = tail;
            item.next = null;
            tail = item;
        }
        size++;
    }

    /**
     * Clears all nodes from the list.
     */
    public void Clear() {
        // Unlinks every node so each can be added to a list again.
        T node = head;
        while (null != node) {
            T temp = node;
            node = node.next;
            temp.next = temp.previous = null;
        }
        tail = head = null;
        size = 0;
    }

    /**
     * Indicates whether or not the list contains the specified node.
     */
    public bool Contains(T item) {
        // Reference comparison, walking the whole list.
        for (T node = head; null != node; node = node.next) {
            if (node == item) {
                return true;
            }
        }
        return false;
    }

    /**
     * Copies all of the elements in the list to the specified array starting at the given index.
     */
    public void CopyTo(Array array, int index) {
        // The array must have room for Count elements from index; no bounds check is made here.
        for (T node = head; null != node; node = node.next) {
            array.SetValue(node, index++);
        }
    }

    /**
     * Copies all of the elements in the list to the specified array starting at the given index.
     */
    public void CopyTo(T[] array, int arrayIndex) {
        for (T node = head; null != node; node = node.next) {
            array[arrayIndex++] = node;
        }
    }

    /**
     * Removes the specified node from the list.
     */
    public bool Remove(T item) {
        // see if we're the head.
        if (item == head) {
            // see if we're also the tail.
            if (item == tail) {
                tail = head = null;
            }
            else {
                head = head.next;
                head.previous = null;
            }
        }
        // see if we're the tail.
        else if (item == tail) {
            tail = tail.previous;
            tail.next = null;
        }
        // we're in the middle.
        else {
            // see if we're already removed.
            if (null == item.previous && null == item.next) {
                return false;
            }
            item.previous.next = item.next;
            item.next.previous = item.previous;
        }
        // clear links.
        item.next = item.previous = null;
        size--;
        return true;
    }

    /**
     * Returns an enumerator that can iterate over the nodes in the list.
     */
    public IEnumerator<T> GetEnumerator() {
        // node starts null, which MoveNext reads as before the first element.
        return new Enumerator {
            list = this
        };
    }

    /**
     * An enumerator that can iterate over the nodes in an IntrusiveList
     */
    public struct Enumerator : IDisposable, IEnumerator, IEnumerator<T> {

        internal IntrusiveList<T> list;
        internal T node;


        object IEnumerator.Current {
            get {
                return node;
            }
        }

        public T Current {
            get {
                return node;
            }
        }

        /// <summary>
        /// Because null doubles as the start state, calling MoveNext again after it returned false
        /// restarts at head. Removing the current node mid-loop clears its next link and ends the
        /// loop.
        /// </summary>
        public bool MoveNext() {
            if (null == node) {
                node = list.head;
                return null != node;
            }
            node = node.next;
            return null != node;
        }

        public void Reset() {
            node = null;
        }

        public void Dispose() {
            list = null;
            node = null;
        }
    }
}
