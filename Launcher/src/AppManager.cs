/*
 * Holds shared paths and the main camera in static fields, and wraps Application.Quit.
 */
using UnityEngine;

public class AppManager
{
    
    public static string streamingAssetsPath;
    public static string GamePath;
    public static string OutputPath;

    public static Camera CameraMain; // 전역 카메라 설정 

    public static void Quit()
    {
        Application.Quit();
    }
}
