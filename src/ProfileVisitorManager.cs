/*
 * Shows another user's profile, identified by the Profile_Visitor pref, and lets the signed-in
 * user follow them. Start runs four coroutines side by side: they load the profile text and
 * images, the banner, the follow state and the counts. Two of them post the same request to the
 * profile endpoint and read different labelled fields through GetDataValue. Following someone
 * posts to the add endpoint, toggles the follow button and follow label, then reruns both profile
 * loads so the counts refresh. Navigation handlers set Back_Route to ProfileVisitor before loading
 * another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.IO;

public class ProfileVisitorManager : MonoBehaviour
{
    private string ProfileInfoUrl = "https://app.videoapp.example/admin/infoprofile";
    private string VideoInfoUrl = "https://app.videoapp.example/admin/infovideosvisitor";
    private string BannerInfoUrl = "https://app.videoapp.example/admin/infobanner";
    private string FollowCheckUrl = "https://app.videoapp.example/admin/getfollowone";
    private string AddFollowUrl = "https://app.videoapp.example/admin/addfollow";
    public Text usrName;
    public Image profileUsrImage, profileBackGround;
    public Text profileBio;
    public Text nPost, nFollow, nFollowers, usrVideos;


    private string username;
    private string bio;
    private string backgroundPic;

    public GameObject banner;

    public GameObject followBtn;
    public GameObject followingText;

    void Start()
    {
        StartCoroutine(ProfileInfoCharge());
        StartCoroutine(BannerInfoCharge());
        StartCoroutine(FollowCheck());
        StartCoroutine(ProfilePostCharge());
        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            // Escape returns to whatever scene name Back_Route holds.
            SceneManager.LoadScene(PlayerPrefs.GetString("Back_Route"));

        }
    }

    IEnumerator ProfilePostCharge()
    {
        WWWForm form = new WWWForm();
        // The visited user's ID is sent as the stored string, unlike the int User_ID used for the
        // signed-in user.
        form.AddField("userIdPost", PlayerPrefs.GetString("Profile_Visitor"));

        WWW profileData = new WWW(ProfileInfoUrl, form);

        yield return profileData;

        string profileDataString = profileData.text;

        // The counts come from the reply's Followers:, Following: and Posts: fields, each cut at
        // the next '|'.
        nFollowers.text = GetDataValue(profileDataString, "Followers:") + " Followers";

        nFollow.text = GetDataValue(profileDataString, "Following:") + " Following";

        nPost.text = GetDataValue(profileDataString, "Posts:") + " Posts";

        Debug.Log(" visitors Post" + GetDataValue(profileDataString, "Posts:"));

        yield return false;
    }

        IEnumerator ProfileInfoCharge()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetString("Profile_Visitor"));

        WWW profileData = new WWW(ProfileInfoUrl, form);

        yield return profileData;

        string profileDataString = profileData.text;

        Debug.Log("Resultado:"+ profileDataString);
        usrName.text = GetDataValue(profileDataString, "UserName:");
        // The visited user's name is saved to prefs for use after this scene.
        PlayerPrefs.SetString("User_Name_Visitor", usrName.text);
        backgroundPic = GetDataValue(profileDataString, "BackgroundPic:");

        profileBio.text = GetDataValue(profileDataString, "Bio:");

        

        // The profile image is fetched first and the background only after it, each from a URL
        // taken from the reply.
        WWW www = new WWW(GetDataValue(profileDataString, "ProfilePic:"));

        yield return www;
        
        Texture2D profileTexture = www.texture;
        profileUsrImage.sprite = Sprite.Create(profileTexture, new Rect(0, 0, profileTexture.width, profileTexture.height), new Vector2(200, 200));


        WWW wwwBackground = new WWW(GetDataValue(profileDataString, "BackgroundPic:"));

        yield return wwwBackground;

        Texture2D backgroundTexture = wwwBackground.texture;
        profileBackGround.sprite = Sprite.Create(backgroundTexture, new Rect(0, 0, backgroundTexture.width, backgroundTexture.height), new Vector2(0, 0));

        usrVideos.text = GetDataValue(profileDataString, "UserName:") + "'s Recorded Videos";

        Debug.Log(" visitors Post" + GetDataValue(profileDataString, "Posts:"));

        yield return false;
    }

    IEnumerator FollowCheck()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        form.AddField("userIdVisitorPost", PlayerPrefs.GetString("Profile_Visitor"));

        WWW followData = new WWW(FollowCheckUrl, form);

        yield return followData;

        string followResult = followData.text;

        Debug.Log("Resultado Follow:" + followResult);

        // This exact reply means no follow row exists, so the follow button is offered; any other
        // reply shows the following label instead.
        if (followResult.Equals("No existen Registros"))
        {
            followBtn.SetActive(true);
        }
        else
        {
            followingText.SetActive(true);
        }

        yield break;
    }

    public void addFollow()
    {
        StartCoroutine(FormAdd());
    }


    /// <summary>
    /// Sends the signed-in ID, the visited ID and type "2"; a reply other than the no-rows text
    /// hides the button and shows the following label.
    /// </summary>
    IEnumerator FormAdd()
    {


        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        form.AddField("userIdVisitorPost", PlayerPrefs.GetString("Profile_Visitor"));
        form.AddField("type", "2");
        WWW followData = new WWW(AddFollowUrl, form);
        yield return followData;
        string followResult = followData.text;

        Debug.Log("Resultado Add Follow :" + followResult);
        if (followResult.Equals("No existen Registros"))
        {
            followBtn.SetActive(true);

        }
        else
        {
            followBtn.SetActive(false);
            followingText.SetActive(true);
        }

        // Reloads the profile text, images and counts so the new follower total shows up.
        StartCoroutine(ProfileInfoCharge());
        StartCoroutine(ProfilePostCharge());

        
    }

    IEnumerator BannerInfoCharge()
    {
        // The banner URL comes from the Banner_Img pref and the download is polled each frame
        // until it finishes.
        WWW www = new WWW(PlayerPrefs.GetString("Banner_Img"));
        while (!www.isDone)
            yield return null;


        banner.GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

        yield return null;
    }

    void OnPressWithVideo(string content, string idVideo)
    {

        PlayerPrefs.SetString("Video_Preview", content);
        PlayerPrefs.SetString("Video_Id", idVideo);
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        
        SceneManager.LoadScene("PreviewVideo");
    }

    public void pressBanner()
    {
        // Back_Route is left unchanged here, and the same holds for goMyProfile.
        SceneManager.LoadScene("EventVideos");
    }

    public void pressFollowers()
    {
       
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        PlayerPrefs.SetString("Follow_Type", "1");
        // Follow_ID holds the visited user's ID, so the follow list opens for that profile rather
        // than the signed-in user's.
        PlayerPrefs.SetString("Follow_ID", "" + PlayerPrefs.GetString("Profile_Visitor"));
        SceneManager.LoadScene("MenuFollowerAndFollowing");
    }

    public void pressFollowing()
    {
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        PlayerPrefs.SetString("Follow_Type", "2");
        PlayerPrefs.SetString("Follow_ID", "" + PlayerPrefs.GetString("Profile_Visitor"));
        SceneManager.LoadScene("MenuFollowerAndFollowing");
    }

    public void goSing()
    {
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        SceneManager.LoadScene("AugmentedMenu");
    }

    public void goShoot()
    {
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        SceneManager.LoadScene("NewUIExample");
    }

    public void goSearch()
    {
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        SceneManager.LoadScene("SearchFriends");
    }

    public void goTopTen()
    {
        PlayerPrefs.SetString("Back_Route", "ProfileVisitor");
        SceneManager.LoadScene("TopTen");
    }

    public void goMyProfile()
    {
        SceneManager.LoadScene("Profile");
    }

    string GetDataValue(string data, string index)
    {
        // Returns "" when the label is absent, e.g. "Bio:" against "UserName:x|Posts:3" gives "".
        if (!data.Contains(index)) return "";
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }
}
