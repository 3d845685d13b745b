/*
 * Acts as one pooled row in the user search list. Setup fills in the name, starts loading the
 * picture unless it is "vacio", stores the id and the owning UserScrollList, and asks the server
 * whether the current user already follows this user. The reply switches between a follow button
 * and a "following" label. Clicks pass the stored id to the list's GoToProfile or FollowProfile.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
 
public class UserButtonScript : MonoBehaviour 
{
    public Button usrBtn;
    public Button usrFllw;
    public GameObject followObj;
    public Text userName;
    public Image userImage;
    string userId;
    UserScrollList scrollList;
    private string FollowCheckUrl = "https://app.video-contest.example/admin/getfollowone";
    public Text followingText;

    // Use this for initialization
    void Start ()
    {
        // Start runs once per instance, so a pooled row that is set up again does not gain
        // duplicate listeners.
        usrBtn.onClick.AddListener (ClickRoute);
        usrFllw.onClick.AddListener (ClickFollow);
    }

    // Setup the content of the button
    public void Setup(string usrName, string usrId,string userPic, string follow, UserScrollList currentScrollUser)
    {
        userName.text = usrName;
        if (userPic != "vacio")
            StartCoroutine (constructPicture (userPic));
        userId = usrId;
        scrollList = currentScrollUser;
        // This must come after userId is assigned, because the check posts that id.
        StartCoroutine (FollowCheck ());
    }

    IEnumerator constructPicture(string route)
    {
        WWW www = new WWW (route);
        while (!www.isDone) 
        {
            yield return null;
        }
        // The sprite covers the whole downloaded texture, with its pivot at the bottom-left
        // corner.
        userImage.sprite = Sprite.Create (www.texture, new Rect (0F, 0F, www.texture.width, www.texture.height), new Vector2 (0F, 0F));
    }

    public void ClickRoute()
    {
        Debug.Log("Click Route Added");
        scrollList.GoToProfile(userId);
    }

    public void ClickFollow()
    {
        Debug.Log("Click Follow Added");
        scrollList.FollowProfile(userId);
        // The follow button hides at once without waiting for the server's reply.
        followObj.SetActive (false);
    }

    IEnumerator FollowCheck()
    {
        WWWForm form = new WWWForm();
        // Add some parameters
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        form.AddField ("userIdVisitorPost", userId);

        WWW followData = new WWW(FollowCheckUrl, form);
        yield return followData;
        string info = followData.text;
        Debug.Log ("Resultado Follow:" + info);
        // "No existen Registros" means no follow link, so the follow button shows. Any other reply
        // shows the following label.
        if (info.Equals ("No existen Registros")) 
        {
            followObj.SetActive (true);
            followingText.gameObject.SetActive (false);
        }
        else
        {
            followingText.gameObject.SetActive (true);
            followObj.SetActive (false);
        }
    }
}
