/*
 * Singleton that holds Android Java interop handles and an immersive-mode entry point.
 */
using UnityEngine;

    public class AndroidScreenManager : Singleton<AndroidScreenManager>
    {
        AndroidJavaClass cImmersiveMode_View;
        AndroidJavaObject cImmersiveMode_Act;

        public void ImmersiveMode()
        {
        }
    }
