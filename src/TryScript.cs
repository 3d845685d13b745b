/*
 * Drives the intro scene. Awake starts a request for a domain string, stores it in the "Domain"
 * preference, and half a second later fetches banner data from that domain. Start prepares the
 * video. If a "User_ID" is stored, it waits until "Domain" exists, posts the id to the profile
 * endpoint, copies the returned fields into PlayerPrefs and loads "NewUIExample". Otherwise it
 * plays the video, and when the video ends "IntroApp" loads three seconds later. PlayerPrefs is
 * the only state the coroutines share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using System.Text;
using System.Net.Mail;
using UnityEngine.EventSystems;


public class TryScript : MonoBehaviour 
{
    private string DomainInfoUrl = "https://app.video-contest.example/domain/domain.php";
    private string ProfileInfoUrl;
    private string BannerInfoUrl;   
    public VideoPlayer player;

    private void Awake()
    {
        // The domain request starts in Awake so that it is already underway when the profile
        // coroutine begins polling for "Domain".
        StartCoroutine (DomainInfoCharge());
    }

    void Start () 
    {
        
        player.Prepare();

        if (PlayerPrefs.HasKey ("User_ID")) 
            StartCoroutine (ProfileInfoCharge ());
        else
            player.Play ();

        // The end handler is attached in both branches, but only the branch without a user calls
        // Play here.
        player.loopPointReached += EndReached;
	}

    void EndReached(VideoPlayer vp)
    {
        StartCoroutine (waitToLoad());
    }

    IEnumerator ProfileInfoCharge()
    {
  
        //Form creation
        WWWForm form = new WWWForm();
        // Checks once per frame. A "Domain" value kept from an earlier run ends the wait at once,
        // even before the new domain arrives.
        while (!PlayerPrefs.HasKey ("Domain"))
            yield return null;
        ProfileInfoUrl = PlayerPrefs.GetString("Domain")+ "/admin/infoprofile";
        // Add some parameters
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        WWW profileData = new WWW(ProfileInfoUrl, form);
        yield return profileData;
        //Active a debug if we're unsure the info from the login is fine
        Debug.Log("Toda la info: "+  profileData.text);
        // A failed request leaves the kept profile as it is.
        if (!string.IsNullOrEmpty (profileData.error))
        {
            // On a failed request the app still moves on to the main scene.
            SceneManager.LoadScene ("NewUIExample");
            yield break;
        }

        //Here we can extract the name with the id, age and any extra data we want
        PlayerPrefs.SetString("User_Name", GetDataValue(profileData.text,"UserName:"));
        PlayerPrefs.SetString("User_Age", GetDataValue(profileData.text,"Age:"));
        // "vacio" is the server's marker for an empty field, so only real values overwrite the
        // stored picture. A missing label gives "", which is not "vacio" and is stored.
        if (GetDataValue (profileData.text, "ProfilePic:") != "vacio") 
            PlayerPrefs.SetString ("User_Profile_Picture", GetDataValue (profileData.text, "ProfilePic:"));
        Debug.Log ("Profile: " + PlayerPrefs.GetString ("User_Profile_Picture"));

        if (GetDataValue (profileData.text, "BackgroundPic:") != "vacio") 
            PlayerPrefs.SetString ("User_Background_Picture", GetDataValue (profileData.text, "BackgroundPic:"));

        Debug.Log ("Background: " + PlayerPrefs.GetString ("User_Background_Picture"));

        if (GetDataValue (profileData.text, "Bio:") != "vacio") 
            PlayerPrefs.SetString ("User_Biography", GetDataValue (profileData.text, "Bio:"));
        
        // The request is already complete after the yield above, so this loop finishes without
        // waiting.
        while (!profileData.isDone) 
        {            
            yield return null;
        }

        SceneManager.LoadScene ("NewUIExample");
    }
        

    IEnumerator BannerInfoCharge()
    {
        // This depends on "Domain" being set, which is why DomainInfoCharge starts it only after
        // storing the domain.
        BannerInfoUrl = PlayerPrefs.GetString ("Domain") + "/admin/infobanner";
        WWW bannerData = new WWW(BannerInfoUrl);
        yield return bannerData;
        // A "No event" reply or an error leaves the previous "Banner_Img" in place.
        if (bannerData.text != "No event" && string.IsNullOrEmpty(bannerData.error))
            PlayerPrefs.SetString ("Banner_Img", bannerData.text);

        Debug.Log ("La imagen Banner:" + PlayerPrefs.GetString ("Banner_Img"));

        yield return null;
    }

    IEnumerator DomainInfoCharge()
    { 
        WWW domainData = new WWW(DomainInfoUrl);
        yield return domainData;
        // "No domain" or an error keeps any domain stored earlier.
        if (domainData.text != "No domain" && string.IsNullOrEmpty(domainData.error))
            PlayerPrefs.SetString ("Domain", domainData.text);
        
        Debug.Log ("Dominio nuevo apuntado: " + PlayerPrefs.GetString ("Domain"));

        yield return new WaitForSeconds (0.5f);
        StartCoroutine (BannerInfoCharge());
        yield return null;
    }
    IEnumerator waitToLoad()
    {
        // Gives a three second pause after the video ends before the next scene loads.
        yield return new WaitForSeconds (3);
        SceneManager.LoadScene ("IntroApp");
        yield return false;
    }

    // Get a value using an specific index from a long string data
    private string GetDataValue(string data, string index)
    {
        // Returns "" when the label is absent, so callers compare against "" or "vacio" instead of
        // getting the tail of the data. For example, "Age:21|Bio:vacio" with "Bio:" gives "vacio".
        if (!data.Contains(index))
            return "";
        string value = data.Substring(data.IndexOf(index)+index.Length);
        if (value.Contains("|"))
            value = value.Remove (value.IndexOf("|"));
        return value;
    }
}
