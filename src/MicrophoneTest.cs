/*
 * Asks at start for webcam authorization and then the Android microphone permission. It creates an
 * empty dialog object while the microphone request is pending. OnGUI destroys that object once the
 * permission is granted.
 */
using UnityEngine;
using UnityEngine.Android;

public class MicrophoneTest : MonoBehaviour
{
    GameObject dialog = null;

    void Start()
    {
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {

        }
        else
        {
            Application.RequestUserAuthorization(UserAuthorization.WebCam);
            // While webcam authorization is missing, this run of Start never requests the
            // microphone.
            return;
        }

        if (Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
          
        }
        else
        {
            Permission.RequestUserPermission("android.permission.RECORD_AUDIO");
            dialog = new GameObject();
        }
    }

    void OnGUI()
    {
        if (!Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
            return;
        }

        if (dialog != null)
        {
            GameObject.Destroy(dialog);
        }

    }

}
