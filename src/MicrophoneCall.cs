/*
 * Checks the Android RECORD_AUDIO permission at start, logging when it is granted and asking the
 * user otherwise.
 */
using UnityEngine;
using UnityEngine.Android;

public class MicrophoneCall : MonoBehaviour
{
    void Start()
    {
        if(Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
            Debug.Log("Has Permission");
        }
        else
        {
            Permission.RequestUserPermission("android.permission.RECORD_AUDIO");
        }
    }
}
