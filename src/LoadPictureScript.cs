/*
 * Shows the stored user name and, when a profile picture URL is stored, downloads it into
 * profileUsrImage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadPictureScript : MonoBehaviour
{
    public Image profileUsrImage;
    
    public Text usrName;

    

    void Awake()
    {
        // GetString gives an empty string when the key is missing, so setting the name before the
        // key check is harmless.
        usrName.text = PlayerPrefs.GetString("User_Name");
        if (PlayerPrefs.HasKey("User_Name"))
        {
            StartCoroutine(ProfileInfoCharge());          
        }

        
    }

    IEnumerator ProfileInfoCharge()
    {
        if (PlayerPrefs.HasKey("User_Profile_Picture"))
        {
            WWW www = new WWW(PlayerPrefs.GetString("User_Profile_Picture"));

            yield return www;

            profileUsrImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        }

        // Yielding a non-null value only delays the end by one frame.
        yield return false;
    }
}
