using UnityEngine;

/// <summary>
/// Small helpers shared by the launcher's serial code.
/// </summary>
public class MHUtils
{
    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
