/*
 * Exposes an Inspector-set debug flag statically.
 */
using UnityEngine;

public class GameConfiguration : MonoBehaviour
{
    public static GameConfiguration instance;

    [SerializeField] private bool _debugMode;

    /// <summary>
    /// Needs Awake to have run first, since instance is null before that.
    /// </summary>
    public static bool DebugMode => instance._debugMode;

    private void Awake()
    {
        instance = this;
    }
}
