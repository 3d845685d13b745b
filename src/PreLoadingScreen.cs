/*
 * Chooses the app's first route. With a stored User_ID it refreshes the profile from the
 * infoprofile endpoint and opens NewUIExample. Without one it plays the intro video and opens
 * IntroApp three seconds after the video ends. The banner request runs in both cases. Profile keys
 * and "vacio" handling match the post-login loading screen, but come from a different endpoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PreLoadingScreen : MonoBehaviour
{
    private string ProfileInfoUrl = "https://portal.example/admin/infoprofile";
    private string BannerInfoUrl = "https://portal.example/admin/infobanner";
    public VideoPlayer player;

    void Start()
    {
        // Prepare starts buffering in both branches; Play is called only when no User_ID is
        // stored, as after LogoutScript clears every key.
        player.Prepare();  
        if (PlayerPrefs.HasKey("User_ID"))
        {
            StartCoroutine(ProfileInfoCharge());
        }
        else {

            player.Play();
        }
        // Subscribed in both branches; it fires only if the video reaches its end.
        player.loopPointReached += EndReached;

        StartCoroutine(BannerInfoCharge());

       
    }

   

    void EndReached(VideoPlayer vp)
    {      
        StartCoroutine(waitToLoad());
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

        // Name, age and the three counts are always overwritten; ProfilePic:, BackgroundPic: and
        // Bio: keep the stored value when the server sends "vacio".
        PlayerPrefs.SetString("User_Followers", GetDataValue(profileData.text, "Followers:"));
        PlayerPrefs.SetString("User_Following", GetDataValue(profileData.text, "Following:"));
        PlayerPrefs.SetString("User_Posts", GetDataValue(profileData.text, "Posts:"));

        if (GetDataValue(profileData.text, "ProfilePic:") != "vacio")
        {
            PlayerPrefs.SetString("User_Profile_Picture", GetDataValue(profileData.text, "ProfilePic:"));
        }

        Debug.Log("Profile: " + PlayerPrefs.GetString("User_Profile_Picture"));

        if (GetDataValue(profileData.text, "BackgroundPic:") != "vacio")
        {
            PlayerPrefs.SetString("User_Background_Picture", GetDataValue(profileData.text, "BackgroundPic:"));
        }

        Debug.Log("Background: " + PlayerPrefs.GetString("User_Background_Picture"));

        if (GetDataValue(profileData.text, "Bio:") != "vacio")
        {
            PlayerPrefs.SetString("User_Biography", GetDataValue(profileData.text, "Bio:"));

        }


       
        while (!profileData.isDone)
            yield return null;

        SceneManager.LoadScene("NewUIExample");

    }

    IEnumerator BannerInfoCharge()
    {   
        WWW bannerData = new WWW(BannerInfoUrl);
       
        yield return bannerData; 

        // Banner_Img keeps its earlier value on an error or a "No event" reply.
        if (bannerData.text != "No event" && string.IsNullOrEmpty(bannerData.error)) {
            PlayerPrefs.SetString("Banner_Img", bannerData.text);
        }
        
        yield return null;
    }

    IEnumerator waitToLoad() {
       
        // The three-second pause after the last frame delays the IntroApp scene.
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("IntroApp");
        yield return false;
    }

    private string GetDataValue(string data, string index)
    {
        // A missing key gives "", so the always-overwritten keys are set to an empty string when
        // absent.
        if (!data.Contains(index)) return "";
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

}
