using UnityEngine;

/// <summary>
/// Android's internal UART: sends text to the sensor board through the player activity's native
/// plug-in. Reached only on Android.
/// </summary>
public class NativeInternaluart : Singleton<NativeInternaluart>
{
    AndroidJavaClass cUnityPlayer;
    AndroidJavaObject cActivity;

    public void SendData(string data)
    {
        if (cActivity == null)
        {
            cUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            cActivity = cUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        cActivity.Call("SendData", data);
    }
}
