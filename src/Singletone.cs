using UnityEngine;

namespace Model.Resources
{
    /// <summary>
    /// The one T of the scene: the live one, or a new GameObject with a T when there is none.
    /// </summary>
    public class Singletone<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance
        {
            get { return FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>(); }
        }
    }
}

/// <summary>
/// Singletone under the Stan's Assets name that SALevelLoader uses.
/// </summary>
public class SA_Singleton<T> : Model.Resources.Singletone<T> where T : MonoBehaviour
{
}
