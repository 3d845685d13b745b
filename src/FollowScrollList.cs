/*
 * Fills a scrolling list of follow entries for either the logged-in user or a visited profile, and
 * routes taps to another profile or back to the previous scene. Awake starts two coroutines that
 * run independently. One fetches the profile name for the header texts. The other posts the
 * Follow_ID and Follow_Type keys and builds one pooled button per returned record. Both read
 * PlayerPrefs keys set by earlier scenes and parse server text as key:value pairs split by "|",
 * with records split by ";".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class FollowScrollList : MonoBehaviour
{
    private string ProfileInfoUrl = "https://portal.example/admin/infoprofile";
    private string UsrProfileInfoUrl = "https://portal.example/admin/infouser";
    private string FollowInfoUrl = "https://portal.example/admin/getfollow";

    public Transform contentPanel;
    public SimpleObjectPool buttonObjectPool;
    public Button Back;

    public Text profileUserName, follow, follower;

    /// <summary>
    /// Indexed by outcome: 1 or 0 when the server reports no records, 2 or 3 otherwise, with 1 and
    /// 2 used for Follow_Type "1" and 0 and 3 for any other type.
    /// </summary>
    public GameObject[] noFll;

    private string[] followersList;

    private string userName, userFollowId, userPicture, verify, fll;
    void Awake()
    {
        Back.onClick.AddListener(BackScene);
        // The two coroutines started here run side by side, so the header and the list may finish
        // in either order.
        RefresDisplay();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackScene();
        }
    }

    void RefresDisplay()
    {
        StartCoroutine(UpdateUserName());
        StartCoroutine(AddButtons());
    }

    IEnumerator UpdateUserName()
    {
        WWWForm formUpdate = new WWWForm();
        // Back_Route "Profile" means the list belongs to the logged-in user, looked up by the
        // integer User_ID; any other route shows the visited user from the Profile_Visitor string,
        // sent to a different endpoint.
        if (PlayerPrefs.GetString("Back_Route") == "Profile")
        {
            formUpdate.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));

            WWW profileData = new WWW(UsrProfileInfoUrl, formUpdate);

            yield return profileData;

            // Only the own-profile branch refreshes the stored User_Name.
            PlayerPrefs.SetString("User_Name", GetDataValue(profileData.text, "UserName:"));

            profileUserName.text = GetDataValue(profileData.text, "UserName:");

            // Both texts get fixed empty-list wording whatever the response holds; only the name
            // inside them varies by branch.
            follower.text = "Nobody is following you at the moment";
            follow.text = "You still do not follow anyone";
        }
        else {
            formUpdate.AddField("userIdPost", PlayerPrefs.GetString("Profile_Visitor"));

            WWW profileData = new WWW(ProfileInfoUrl, formUpdate);

            yield return profileData;

            string results = profileData.text;

            profileUserName.text = GetDataValue(results, "UserName:");

            follower.text = "Nobody is following " + GetDataValue(results, "UserName:") + " at the moment";
            follow.text = GetDataValue(results, "UserName:") + "  still do not follow anyone";
        }
    }

    public IEnumerator AddButtons()
    {
        WWWForm formVerify = new WWWForm();
        formVerify.AddField("userIdPost", PlayerPrefs.GetString("Follow_ID"));
        formVerify.AddField("type", PlayerPrefs.GetString("Follow_Type"));

        UnityWebRequest followersData = UnityWebRequest.Post(FollowInfoUrl, formVerify);

        yield return followersData.SendWebRequest();

        // Only an exact "No existen Registros" body is the empty case; any other body switches on
        // its panel before the error check below, so a failed request still shows that panel.
        if (followersData.downloadHandler.text == "No existen Registros")
        {
            if (PlayerPrefs.GetString("Follow_Type") == "1")
            {
                noFll[1].SetActive(true);
            }
            else
            {
                noFll[0].SetActive(true);

            }
        }
        else
        {


            if (PlayerPrefs.GetString("Follow_Type") == "1")
            {
                noFll[2].SetActive(true);
            }
            else
            {
                noFll[3].SetActive(true);
            }


            // A failed request has no list to read.
            if (!string.IsNullOrEmpty(followersData.error)) yield break;
            string results = followersData.downloadHandler.text;
            // The first piece also carries NumFollow:, which sets how many pieces are read,
            // starting with that same first piece.
            followersList = results.Split(';');

            // For a body "NumFollow:2|UserId:7|...;UserId:9|...", the count is 2, so pieces 0 and
            // 1 are read.
            for (int i = 0, l = Convert.ToInt32(GetDataValue(followersList[0], "NumFollow:")); i < l; i++)
            {
                // Type "1" lists take the id from UserId:, other types from UserFollow:; this id
                // is what the button later passes to GoToProfile.
                if (PlayerPrefs.GetString("Follow_Type") == "1")
                {
                    userFollowId = GetDataValue(followersList[i], "UserId:");

                }
                else
                {
                    userFollowId = GetDataValue(followersList[i], "UserFollow:");
                }

                userPicture = GetDataValue(followersList[i], "Picture:");
                userName = GetDataValue(followersList[i], "UserName:");

                GameObject newFollower = buttonObjectPool.GetObject();

                // Reparenting under contentPanel places each pooled button inside the scroll view.
                newFollower.transform.SetParent(contentPanel);

                FollowerButtonScript followerButton = newFollower.GetComponent<FollowerButtonScript>();
                followerButton.Setup(userPicture, userName, userFollowId, this);
            }
        }
    }

    public void GoToProfile(string idVisitor)
    {
        // The id goes into PlayerPrefs because loading a scene drops this object; UpdateUserName
        // reads the same key on routes other than "Profile".
        PlayerPrefs.SetString("Profile_Visitor", idVisitor);

        SceneManager.LoadScene("ProfileVisitor");
    }

    public void BackScene()
    {
        // Reached from both the Back button and Escape, which Unity also raises for the Android
        // back key; the target is whatever scene name Back_Route holds.
        SceneManager.LoadScene(PlayerPrefs.GetString("Back_Route"));
    }

    /// <summary>
    /// Returns the text after the first occurrence of index, up to the next "|" or the end. For
    /// data "UserName:ann|Age:20" and index "UserName:", the start is 0 + 9, the rest is
    /// "ann|Age:20", and the result is "ann"; for "Age:" the result is "20".
    /// </summary>
    private string GetDataValue(string data, string index)
    {
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }
}
