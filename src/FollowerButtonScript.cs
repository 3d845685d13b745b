/*
 * Drives one entry of the follow list. Setup stores the name and id handed over by
 * FollowScrollList and starts a coroutine that looks the profile up by id and turns its
 * ProfilePic: URL into the entry's sprite. A click sends the stored id back through the list's
 * GoToProfile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FollowerButtonScript : MonoBehaviour
{
    private string ProfileInfoUrl = "https://portal.example/admin/infoprofile";

    public Button usrBtn;
    public Image userImage;
    public Text userName;

    private string userId;
    private FollowScrollList scrollList;

    void Start()
    {
        usrBtn.onClick.AddListener(ClickRoute);
    }

    public void Setup(string userPic, string usrName, string usrId, FollowScrollList currentScrollFollow)
    {

        StartCoroutine(constructPicture(usrId));
        userName.text = usrName;
        userId = usrId;
        scrollList = currentScrollFollow;
    }


    /// <summary>
    /// Two requests run in sequence: the profile lookup, then the download of the URL found under
    /// ProfilePic:.
    /// </summary>
    IEnumerator constructPicture(string usrId)
    {

        WWWForm formProfile = new WWWForm();
        formProfile.AddField("userIdPost", usrId);

        WWW profileData = new WWW(ProfileInfoUrl, formProfile);

        yield return profileData;

        string results = profileData.text;

        WWW www = new WWW( GetDataValue(results, "ProfilePic:"));

        while (!www.isDone)
            yield return null;

        // Pivot (0,0) places the sprite origin at its lower-left corner.
        userImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
    }

    public void ClickRoute() {
        // Setup must have run first, since scrollList and userId are set only there.
        scrollList.GoToProfile(userId);
    }

    private string GetDataValue(string data, string index)
    {
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }
}
