/*
 * Acts as the loading screen after login. It refreshes the banner image key at start, then on the
 * first Update starts the profile download and pulses the loading text. The profile coroutine
 * copies name, age, pictures, biography and counts from the infouser response into PlayerPrefs and
 * then opens NewUIExample. A failed request goes there at once without changes. The video
 * coroutine stores each returned video URL under a numbered key and opens Profile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class LoadingInfoPlayer : MonoBehaviour
{
    private string ProfileInfoUrl = "https://portal.example/admin/infouser";
    private string VideoInfoUrl = "https://portal.example/admin/infovideo";
    private string BannerInfoUrl = "https://portal.example/admin/infobanner";

    /// <summary>
    /// loadInfo makes Update start the profile request exactly once.
    /// </summary>
    private bool loadInfo, isReady;

    public Text loadingText;

    private string[] infoUser, videosUser;

    private GameObject dialog;

    void Start()
    {
        
        StartCoroutine(BannerInfoCharge());
    }

    IEnumerator PermisionWeb()
    {

        // Waits on the webcam authorization request before checking the result.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
        }
    }


    IEnumerator PermisionMic()
    {

        // Yields a bool, which holds the coroutine for one frame before the check.
        yield return Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO");

        if (Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
        }
        else
        {    
        }
    }

    void Update()
    {
        if (!loadInfo) {
            loadInfo = true;

            loadingText.text = "Loading...";

            StartCoroutine(ProfileInfoCharge());
        }

        if (loadInfo)
        {
            // Mathf.PingPong(Time.time, 1) moves the alpha from 0 to 1 and back every two seconds;
            // at Time.time 1.5 the alpha is 0.5.
            loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, Mathf.PingPong(Time.time, 1));
        }
    }


    IEnumerator VideoInfoCharge()
    {
        // The three-second wait runs before the request is sent.
        yield return new WaitForSeconds(3);

        WWWForm formVideo = new WWWForm();
        formVideo.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));

        WWW videoData = new WWW(VideoInfoUrl, formVideo);

        yield return videoData;

        string results = videoData.text;
       
        videosUser = results.Split(';');

        for (int i = 0; i < videosUser.Length; i++)
        {

            // Each Url: value is downloaded and only after that stored as User_Video_Picture_0, _1
            // and so on; the loop runs once per ";" piece, including an empty last piece when the
            // body ends with ";".
            WWW www = new WWW(GetDataValue(videosUser[i], "Url:"));

            yield return www;

            PlayerPrefs.SetString("User_Video_Picture_" + i, GetDataValue(videosUser[i], "Url:"));
        }


        while (!videoData.isDone) {
            yield return null;
        }

        SceneManager.LoadScene("Profile");


    }

    IEnumerator ProfileInfoCharge()     
    {
        WWWForm formProfile = new WWWForm();
        formProfile.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));

        WWW profileData = new WWW(ProfileInfoUrl, formProfile);
        
        yield return profileData;
        // A failed request leaves the kept profile as it is.
        if (!string.IsNullOrEmpty(profileData.error))
        {
            SceneManager.LoadScene("NewUIExample");
            yield break;
        }


        PlayerPrefs.SetString("User_Name", GetDataValue(profileData.text, "UserName:"));

        PlayerPrefs.SetString("User_Age", GetDataValue(profileData.text, "Age:"));

        // Each picture and the biography keep their stored value when the server sends "vacio";
        // name, age and the three counts are always overwritten.
        if (GetDataValue(profileData.text, "ProfilePic:") != "vacio") {
            PlayerPrefs.SetString("User_Profile_Picture", GetDataValue(profileData.text, "ProfilePic:"));
        }

        Debug.Log("Profile: " + PlayerPrefs.GetString("User_Profile_Picture"));
        
        if (GetDataValue(profileData.text, "BackgroundPic:") != "vacio")
        {
            PlayerPrefs.SetString("User_Background_Picture", GetDataValue(profileData.text, "BackgroundPic:"));
        }

        if (GetDataValue(profileData.text, "Bio:") != "vacio")
        {
                PlayerPrefs.SetString("User_Biography", GetDataValue(profileData.text, "Bio:"));       
        }

        PlayerPrefs.SetString("User_Followers", GetDataValue(profileData.text, "Followers:"));
        PlayerPrefs.SetString("User_Following", GetDataValue(profileData.text, "Following:"));
        PlayerPrefs.SetString("User_Posts", GetDataValue(profileData.text, "Posts:"));
            

        while (!profileData.isDone)
            yield return null;

        SceneManager.LoadScene("NewUIExample");
    }

    IEnumerator BannerInfoCharge()
    {
        // A plain GET with no form.
        WWW bannerData = new WWW(BannerInfoUrl);

        yield return bannerData;

        // Banner_Img changes only on a successful reply other than "No event"; otherwise the
        // earlier value stays.
        if (bannerData.text != "No event" && string.IsNullOrEmpty(bannerData.error)) {
            PlayerPrefs.SetString("Banner_Img", bannerData.text);
        }

        Debug.Log("La imagen Banner:"+bannerData.text);

        yield return null;
    }

    private string GetDataValue(string data, string index)
    {
        // A key absent from data gives "" rather than cutting the text.
        if (!data.Contains(index)) return "";
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

}
