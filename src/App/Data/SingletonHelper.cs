using UnityEngine;

namespace App.Data
{
  /// <summary>
  /// Finds the live instance of a component. GetInstance(create, dontDestroyOnLoad): when none is
  /// active in the scene, create = true makes one on a new GameObject named after the type (else
  /// null is returned); dontDestroyOnLoad = true keeps the found or created object across scene loads.
  /// </summary>
  public static class SingletonHelper<T> where T : MonoBehaviour
  {
    private static T instance;

    public static T GetInstance(bool create, bool dontDestroyOnLoad)
    {
      if (instance == null)
      {
        instance = Object.FindObjectOfType(typeof(T)) as T;
        if (instance == null && create)
        {
          instance = new GameObject(typeof(T).Name).AddComponent<T>();
        }
        if (instance != null && dontDestroyOnLoad)
        {
          Object.DontDestroyOnLoad(instance.gameObject);
        }
      }
      return instance;
    }
  }
}
