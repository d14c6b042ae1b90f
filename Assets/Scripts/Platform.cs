/*
 * Exposes Unity's persistent data folder, the app's writable folder that survives restarts.
 */
using UnityEngine;

/// <summary>Platform folders.</summary>
public static class Platform
{
    public static string PERSISTENT_DATA_PATH
    {
        get { return Application.persistentDataPath; }
    }
}
