/*
 * Drives the signed-in user's own profile screen. Awake fills the name, bio and post count from
 * PlayerPrefs and, only when a User_Name key exists, starts coroutines for the profile and
 * background images and the follower and following counts. Start always starts the banner,
 * post-count and video-grid loads. These coroutines run side by side in no fixed order; each posts
 * the User_ID to an endpoint and pulls labelled fields out of the text reply with GetDataValue.
 * Button handlers write PlayerPrefs values, set Back_Route to Profile and load another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.IO;


public class ProfileManager : MonoBehaviour
{
    private string ProfileInfoUrl = "https://app.videoapp.example/admin/infoprofile";
    private string VideoInfoUrl = "https://app.videoapp.example/admin/infovideos";
    private string FollowInfoUrl = "https://app.videoapp.example/admin/getfollow";
    public Text usrName, usrNameEdit;
    public InputField inputUsername;
    public InputField inputBiography;
    public Image profileUsrImage, profileBackGround;
    public Image profileUsrImageEdit, profileBackGroundEdit;
    public GameObject banner;
    public Text profileBio, profileBioEdit;
    public Text nPost, nFollow, nFollowers, usrVideos;
    public Text Username_Txt;
    private string username;
    public GameObject loadingCanvas;
    public Text loadingText;
    private bool loadScene = false;
    private bool ready = false;

    string[] videosUser;

    /// <summary>
    /// Thumbnail buttons: VideoInfoCharge indexes slots 0 through 8, so this array needs at least
    /// nine elements.
    /// </summary>
    public GameObject[] videosPreviews;
    /// <summary>
    /// Overlay frames in step with videosPreviews; slot i is shown for video i, with a sprite
    /// chosen by that video's state.
    /// </summary>
    public GameObject[] videosFrame;
    /// <summary>
    /// Only indices 0, 1 and 2 are used, for video states E, B and any unrecognised state.
    /// </summary>
    public Sprite[] sprites;

    PlayerPrefs[] videoInfo;


    string route;
    string[] routes;
    string idVideo;

    string[] followingList;
    string[] followersList;

    UnityWebRequest uwr;


    public static string GetFileLocation(string relativePath)
    {
        return "file://" + Path.Combine(Application.persistentDataPath, relativePath);
    }
    void Awake()
    {


        // The edit inputs and the display labels start from cached prefs, so the screen shows
        // stored values before any server reply arrives.
        inputUsername.text = PlayerPrefs.GetString("User_Name");
        inputBiography.text = PlayerPrefs.GetString("User_Biography");

        usrName.text = PlayerPrefs.GetString("User_Name");
        profileBio.text = PlayerPrefs.GetString("User_Biography");
        usrVideos.text = PlayerPrefs.GetString("User_Name") + " Recorded Songs";
        nPost.text = PlayerPrefs.GetString("User_Posts") + " Posts";
        // The image and follow loads need a stored user; without the User_Name key they never
        // start, while the loads in Start run regardless.
        if (PlayerPrefs.HasKey("User_Name"))
        {

            StartCoroutine(ProfileInfoCharge());
            StartCoroutine(FollowersInfoChanged());
            StartCoroutine(FollowingInfoChanged());
        }

    }

    void Start()
    {
        StartCoroutine(BannerInfoCharge());
        StartCoroutine(ProfilePostCharge());
        StartCoroutine(VideoInfoCharge());
    }

    void Update()
    {
        // Escape always goes to NewUIExample and does not read Back_Route.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("NewUIExample");

        }


    }

    IEnumerator ProfilePostCharge()
    {
        WWWForm form = new WWWForm();
        // User_ID is read as an int, so a missing key sends 0.
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));

        WWW profileData = new WWW(ProfileInfoUrl, form);

        yield return profileData;

        string profileDataString = profileData.text;

        

        // The reply is a string of labelled fields split by '|'; only Posts: is read, and it
        // overwrites the count Awake took from prefs.
        nPost.text = GetDataValue(profileDataString, "Posts:") + " Posts";

        yield return false;
    }

    IEnumerator ProfileInfoCharge()
    {
        if (PlayerPrefs.HasKey("User_Profile_Picture"))
        {
            WWW wwwPofPic = new WWW(PlayerPrefs.GetString("User_Profile_Picture"));
            Debug.Log("iityitututuu       :  "+PlayerPrefs.GetString("User_Profile_Picture"));
            yield return wwwPofPic;


            string nameFolder = PlayerPrefs.GetString("User_Name") + "'s profile";

            string PathDir = Path.Combine(Application.persistentDataPath, nameFolder);

            Debug.Log(nameFolder);
            Debug.Log(PathDir);

            if (!Directory.Exists(PathDir))
            {
                Directory.CreateDirectory(PathDir);
            }


            Debug.Log("Download profile image");
            string namePic = "profile.png";
            string pathPic = Path.Combine(PathDir, namePic);
            // The downloaded bytes are written only when no cached file exists and the download
            // reported no error, so an existing profile.png is never replaced.
            if (!File.Exists(pathPic) && string.IsNullOrEmpty(wwwPofPic.error))
            {
  
                Debug.Log("Download profile image");
                File.WriteAllBytes(pathPic, wwwPofPic.bytes);
            }

            // GetFileLocation turns this relative path into a file URL, so the main image is read
            // back from the cached file, not from the fresh download.
            string path = nameFolder + "/profile.png";
            Debug.Log(wwwPofPic.texture.width + "  *  " + wwwPofPic.texture.height);

            // Create a Web Request
            using (uwr = UnityWebRequestTexture.GetTexture(GetFileLocation(path)))
            {
                // Request and wait for the desired page.
                yield return uwr.SendWebRequest();

                // On failure the error is only logged and profileUsrImage keeps its current
                // sprite.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);

                }
                else
                {
                    profileUsrImage.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, DownloadHandlerTexture.GetContent(uwr).width, DownloadHandlerTexture.GetContent(uwr).height), new Vector2(0, 0));
                }

            }

            // The edit-screen image takes the texture straight from the download, so it can differ
            // from the cached file shown in the main view.
            profileUsrImageEdit.sprite = Sprite.Create(wwwPofPic.texture, new Rect(0, 0, wwwPofPic.texture.width, wwwPofPic.texture.height), new Vector2(0, 0));
        }

        



        // The background picture is fetched even without a profile picture key.
        WWW www = new WWW(PlayerPrefs.GetString("User_Background_Picture"));

        yield return www;
        

        string nameFolderBackground = PlayerPrefs.GetString("User_Name") + "'s profile";

        string PathDirBackground = Path.Combine(Application.persistentDataPath, nameFolderBackground);
        // No existence check is needed here, because Directory.CreateDirectory does nothing when
        // the directory already exists.
        Directory.CreateDirectory(PathDirBackground);

        


        string namePicBackground = "background.png";
        string pathPicBackground = Path.Combine(PathDirBackground, namePicBackground);
        // Same cache rule as the profile picture: write only if background.png is absent and the
        // download reported no error.
        if (!File.Exists(pathPicBackground) && string.IsNullOrEmpty(www.error))
        {
            
            File.WriteAllBytes(pathPicBackground, www.bytes);
            Debug.Log("Download Background Image");
        }

        string pathBackground = nameFolderBackground + "/background.png";
        Debug.Log(www.texture.width + "  *  " + www.texture.height);

        using (uwr = UnityWebRequestTexture.GetTexture(GetFileLocation(pathBackground)))
        {
            // Request and wait for the desired page.
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);

            }
            else
            {
                profileBackGround.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, DownloadHandlerTexture.GetContent(uwr).width, DownloadHandlerTexture.GetContent(uwr).height), new Vector2(0, 0));
            }

        }

        // The edit-screen background also comes from the fresh download, not from the cached file.
        profileBackGroundEdit.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));


        yield return false;
    }

    IEnumerator FollowingInfoChanged()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        // Type 2 yields the count shown as Following; FollowersInfoChanged sends type 1 to the
        // same URL.
        form.AddField("type", 2);


        WWW followingData = new WWW(FollowInfoUrl, form);

        yield return followingData;

        string followingDataString = followingData.text;


        // Records are split on ';' and the count is read only from the first record.
        followingList = followingDataString.Split(';');

        
        string followCount = GetDataValue(followingList[0], "NumFollow:");


        // The server answers with this exact text when there are no rows, and it is shown as a
        // zero count.
        if (followCount == "n Registros")
        {
            nFollow.text = "0 Following";
        }
        else
        {
            nFollow.text = followCount + " Following";
        }





        yield break;
    }

    IEnumerator FollowersInfoChanged()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        form.AddField("type", 1);


        WWW followersData = new WWW(FollowInfoUrl, form);

        yield return followersData;

        string followersDataString = followersData.text;


        followersList = followersDataString.Split(';');




        string followCount = GetDataValue(followersList[0], "NumFollow:");


        if (followCount == "n Registros")
        {
            nFollowers.text = "0 Followers";
        }
        else
        {
            nFollowers.text = followCount + " Followers";
        }




        yield break;
    }

    string GetDataValue(string data, string index)
    {
        // Returns the text after the label up to the next '|', e.g. "NumFollow:12|Name:x" with
        // "NumFollow:" starts at 0+10, giving "12|Name:x", then "12".
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

    IEnumerator VideoInfoCharge()
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));

        WWW videoData = new WWW(VideoInfoUrl, form);

        yield return videoData;

        string videoDataString = videoData.text;

        Debug.Log("nfklerjhfe :  " + videoDataString);
        videosUser = videoDataString.Split(';');
        Debug.Log("dkeq8oydyeiouedofe :  " + videosUser);

        int numVideos;
        // If the field does not parse, TryParse leaves numVideos at 0, so no slot gets a video and
        // all nine get the empty-slot handler.
        int.TryParse(GetDataValue(videosUser[0], "NumVideos:"), out numVideos);
        Debug.Log("numVideos :  " + numVideos);


        // The alpha is set once, to a PingPong value between 0 and 1 taken at the moment the reply
        // arrives.
        loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, Mathf.PingPong(Time.time, 1));




        // Record i holds the Picture:, Url: and State: fields of video i; record 0 also carries
        // NumVideos.
        for (int i = 0; i <= numVideos - 1; i++)
        {
            string thumbnailURL = GetDataValue(videosUser[i], "Picture:");
            string route = GetDataValue(videosUser[i], "Url:");

            // route is declared in each pass, so every listener keeps its own video's Url.
            videosPreviews[i].GetComponent<Button>().onClick.AddListener(() => OnPressWithVideo(thumbnailURL, route));

            // The thumbnail is polled each frame until done, so the thumbnails load one after
            // another.
            WWW www = new WWW(GetDataValue(videosUser[i], "Picture:"));
            while (!www.isDone)
                yield return null;


            videosPreviews[i].GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

            string videoState = GetDataValue(videosUser[i], "State:");
            // P shows the frame with its existing sprite; E, B and any other state first swap in
            // sprites 0, 1 and 2.
            switch (videoState)
            {
                case "P": //Pendiente
                    videosFrame[i].SetActive(true);
                    break;
                case "E":
                    videosFrame[i].GetComponent<Image>().sprite = sprites[0];
                    videosFrame[i].SetActive(true);

                    break;
                case "B":
                    videosFrame[i].GetComponent<Image>().sprite = sprites[1];
                    videosFrame[i].SetActive(true);
                    break;
                default:
                    videosFrame[i].GetComponent<Image>().sprite = sprites[2];
                    videosFrame[i].SetActive(true);
                    break;

            }


        }

        // Fills the remaining slots up to index 8; with 3 videos, slots 3 to 8 open the recording
        // menu when pressed.
        for (int i = numVideos; i <= 8; ++i)
        {
            videosPreviews[i].GetComponent<Button>().onClick.AddListener(() => OnPressWithoutVideo());
        }



        yield return null;

    }

    IEnumerator BannerInfoCharge()
    {
        WWW www = new WWW("https://app.videoapp.example/web/resources/events/image1.png");
        while (!www.isDone)
            yield return null;


        banner.GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

        yield return null;
    }

    public void finish()
    {
        ready = true;
    }

    /// <summary>
    /// content is the thumbnail URL and idVideo the video's Url: value; both are passed through
    /// PlayerPrefs to VideoCommentsPreview.
    /// </summary>
    public void OnPressWithVideo(string content, string idVideo)
    {

        PlayerPrefs.SetString("Video_Preview", content);
        PlayerPrefs.SetString("Video_Id", idVideo);
        
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("VideoCommentsPreview");
    }

    /// <summary>
    /// An empty grid slot leads to the same scene as goSing.
    /// </summary>
    void OnPressWithoutVideo()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("AugmentedMenu");
    }

    /// <summary>
    /// Follow_Type 1 asks for followers and 2 for following, the same codes the follow coroutines
    /// send; Follow_ID is the user's own ID as a string.
    /// </summary>
    public void OnPressFollower()
    {
        Debug.Log("Followers Pressed");

        PlayerPrefs.SetString("Back_Route", "Profile");
        PlayerPrefs.SetString("Follow_Type", "1");
        PlayerPrefs.SetString("Follow_ID", "" + PlayerPrefs.GetInt("User_ID"));


        SceneManager.LoadScene("MenuFollowerAndFollowing");


        
    }

    public void OnPressFollowing()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");

        PlayerPrefs.SetString("Follow_ID", "" + PlayerPrefs.GetInt("User_ID"));

        PlayerPrefs.SetString("Follow_Type", "2");

        SceneManager.LoadScene("MenuFollowerAndFollowing");
        
    }

    public void goSing()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("AugmentedMenu");
    }

    public void goSearch()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("SearchFriends");
    }

    public void goTopTen()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("TopTen");
    }

    public void goShoot()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("NewUIExample");
    }

    public void goSettings()
    {
        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("Settings");
    }
}
