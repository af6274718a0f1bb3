/*
 * Gives a component type one shared instance. Instance returns the cached one, else any found in
 * the scene, else a new hidden, unsaved GameObject that carries the component.
 */
using UnityEngine;

public class UnitySingleton<T> : MonoBehaviour where T: Component
{
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                //Find any existing instances of T
                _instance = FindObjectOfType(typeof(T)) as T;

                if (_instance == null)
                {
                    //If there are no instances of T, create a new one (the new GameObject triggers its own constructor, defining itself as the instance)
                    var instanceHolder = new GameObject { hideFlags = HideFlags.HideAndDontSave };
                    // AddComponent runs Awake on the new component at once, so _instance is
                    // already set there; this line stores the same object.
                    _instance = instanceHolder.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    //On Android and iOS, the object is destroyed upon first pressing the Home button to exit the game.
    //This is annoying, and the virtual keyword allows children to fix the problem.
    public virtual void Awake()
    {
        // Every instance is kept across scene loads. The first to wake claims the slot, and later
        // instances destroy their own GameObject.
        DontDestroyOnLoad(gameObject);

        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
}
