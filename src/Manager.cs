using UnityEngine;

/// <summary>
/// One instance per T. Awake stores the latest one and OnDestroy clears it.
/// </summary>
public class Manager<T> : MonoBehaviour where T : Manager<T> {
    private static T instance;

    public Manager()
    {}

    private void Awake()
    {
        instance = (T)this;
    }
    
    private void Start() {
    }
    
    private void OnDestroy()
    {
        instance = null;
    }

    public static T Get() {
        // Before Awake or after destroy, the search result is not cached and may be null.
        if (null == instance)
        {
            // This method is expensive, but it should only run once on any
            // given manager.
            return FindObjectOfType<T>();
        }
        return instance;
    }
}
