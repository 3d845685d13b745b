/*
 * Shows one video's owner panel from values that another scene left in PlayerPrefs. Start, and
 * each AppersEvents call, reads those keys and, after a short wait, stores the user id, votes,
 * thumbnail and video content and downloads the profile picture. The profile button and the
 * comment and share methods write their own PlayerPrefs keys and then load another scene, which
 * reads them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Security.Policy;
using System.IO;
using UnityEngine.SceneManagement;

public class UserVideoBehaviour : MonoBehaviour
{
    public GameObject profile;
    public GameObject comment;

    public Image UserProfile;

    /// <summary>
    /// Filled only by SetData; read by visitProfile, goComments and goShare.
    /// </summary>
    string videoThumbnail, passVotes, userId, content;

    // Start is called before the first frame update
    void Start ()
    {
        profile.GetComponent<Button> ().onClick.AddListener (visitProfile);
        // By parameter order, "picture_pass" holds the profile picture and "picture_pa" the video
        // thumbnail.
        StartCoroutine (SetData (PlayerPrefs.GetString ("url_pass"), PlayerPrefs.GetString ("userid_pass"), PlayerPrefs.GetString ("picture_pass"), PlayerPrefs.GetString ("picture_pa"), PlayerPrefs.GetString ("votes")));
    }//end of start

    IEnumerator SetData (string route, string idUser, string imageUser, string vidimage, string votes)
    {

        // Until this one-second wait ends, the fields keep null or an earlier call's values, so a
        // profile click in that time stores that older userId.
        yield return new WaitForSeconds (1);

        userId = idUser;
        passVotes = votes;
        videoThumbnail = vidimage;

        // The picture download runs as a separate coroutine, so SetData finishes without waiting
        // for it.
        StartCoroutine (ConstructUser (imageUser));

        content = route;

    }//end of set data

    IEnumerator ConstructUser (string picture)
    {
        //Display profile picture
        WWW www = new WWW (picture);
        yield return www;

        // The sprite covers the whole downloaded texture, with its pivot at the bottom-left
        // corner.
        UserProfile.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0, 0));
        yield return false;
    }//end of construct user

    void visitProfile ()
    {
        // The key is written before LoadScene because the ProfileVisitor scene reads it after this
        // scene is replaced.
        PlayerPrefs.SetString ("Profile_Visitor", userId);
        SceneManager.LoadScene ("ProfileVisitor");
    }//end of visit profile

    void goComments ()
    {
        PlayerPrefs.SetString ("Video_Preview", content);
        PlayerPrefs.SetString ("Video_Id", userId);
        PlayerPrefs.SetString ("Video_Thumbnail", PlayerPrefs.GetString ("picture_pa"));
        PlayerPrefs.SetString ("Votes", PlayerPrefs.GetString ("votes"));
        PlayerPrefs.SetString ("Video_Id", PlayerPrefs.GetString ("videoid_pass"));
        // Back_Route names the scene to return to.
        PlayerPrefs.SetString ("Back_Route", "NewUIExample");
        SceneManager.LoadScene ("VideoCommentsPreview");
    }//end of go comments

    void goShare ()
    {
        PlayerPrefs.SetString ("Share_Info", content);
        PlayerPrefs.SetString ("Back_Route", "NewUIExample");
        SceneManager.LoadScene ("ShareMenu");
    }//end of go share

    public void AppersEvents ()
    {
        StartCoroutine (Delay ());
    }//end of appers events

    public void CommentsByButton ()
    {

        // Unlike goComments, no Video_Preview key is written here.
        PlayerPrefs.SetString ("Video_Id", PlayerPrefs.GetString ("videoid_pass"));
        PlayerPrefs.SetString ("Video_Thumbnail", PlayerPrefs.GetString ("picture_pa"));
        PlayerPrefs.SetString ("Votes", PlayerPrefs.GetString ("votes"));
        PlayerPrefs.SetString ("Back_Route", "NewUIExample");
        SceneManager.LoadScene ("VideoCommentsPreview");
    }//end of comments by button

    IEnumerator Delay ()
    {
        // The listener is taken off first, so repeated calls register visitProfile once.
        profile.GetComponent<Button> ().onClick.RemoveListener (visitProfile);
        profile.GetComponent<Button> ().onClick.AddListener (visitProfile);
        StartCoroutine (SetData (PlayerPrefs.GetString ("url_pass"), PlayerPrefs.GetString ("userid_pass"), PlayerPrefs.GetString ("picture_pass"), PlayerPrefs.GetString ("picture_pa"), PlayerPrefs.GetString ("votes")));

        // Timeline: SetData fills the fields at 1 s, the panels appear at 1.5 s and hide again at
        // 6.5 s.
        yield return new WaitForSeconds (1.5f);

        profile.SetActive (true);
        comment.SetActive (true);

        yield return new WaitForSeconds (5);

        profile.SetActive (false);
        comment.SetActive (false);
        yield return false;
    }//end of delay
}//end of class
