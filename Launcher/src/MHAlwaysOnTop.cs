using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Brings the launcher's window to the front through the Windows API when the player runs on
/// Windows; elsewhere there is no such window and nothing is done.
/// </summary>
public class MHAlwaysOnTop : SingletonA<MHAlwaysOnTop>
{
    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
    private static extern bool BringWindowToTopNative(IntPtr hWnd);

    MHAlwaysOnTop()
    {
    }

    public void BringWindowToTop()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            BringWindowToTopNative(GetActiveWindow());
        }
    }
}
