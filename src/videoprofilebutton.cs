/*
 * Fills one entry of a video preview list. Setup receives the id, thumbnail URL, frame type, votes
 * and route, shows the votes and frame, and starts loading the thumbnail. A click hands the stored
 * values back to the owning VideoPreviewScrollList through GoToVideo. The thumbnail is cached
 * under a per-user folder in persistentDataPath and then loaded from that file into the video
 * Image. While loading, it also rearranges the scene objects named VideoImage and VideoFrame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class videoprofilebutton : MonoBehaviour
{
    public Button vidProfileBtn;
    public GameObject[] userImge = new GameObject[50];
    public GameObject[] userImgeframe = new GameObject[50];

    public Sprite[] sprites;
    public Image frame;
    public Image video;
    public Text votos;
    private string videoId;
    private string videoThumbnail;
    private string route;
    private string passVotes;

    private VideoPreviewScrollList scrollList;

    private UnityWebRequest uwr;

    public static string GetFileLocation(string relativePath) //Gets path
    {
        return "file://" + Path.Combine(Application.persistentDataPath, relativePath);
    }

    private void Start()
    {
        // ClickRoute relies on Setup having stored scrollList before any click.
        vidProfileBtn.onClick.AddListener(ClickRoute);
    }

    public void Setup(string id, string videoPicture, string frameNew, string votes, string routeNew, int j, int num, VideoPreviewScrollList currentScrollVideo)
    {
        // The literal "Empty" means no thumbnail: videoThumbnail stays unset and the video Image
        // is left unchanged.
        if (videoPicture != "Empty")
        {
            videoThumbnail = videoPicture;
            StartCoroutine(constructPicture(videoPicture, j, num));
        }
        constructFrame(frameNew);
        route = routeNew;
        passVotes = votes;
        votos.text =  votes + " votes";
        videoId = id;
        scrollList = currentScrollVideo;
    }

    IEnumerator constructPicture(string route, int index, int count) //Gets the picture and put it as sprite
    {

        // lastIndex marks the final entry, e.g. count 3 gives 2; position is the 1-based entry
        // number and is only logged.
        int lastIndex = count - 1;
        int position = index + 1;
        using WWW www = new WWW(route);
        while(!www.isDone)
        {
            yield return null;
        }
        string userRoute = PlayerPrefs.GetString("User_Name") + "'s profile";
        string folderPath =Path.Combine(Application.persistentDataPath, userRoute);
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
        string fileName = "videoimage" + Path.GetFileName(route);
        string fullPath = Path.Combine(folderPath, fileName);
        // An already cached file is reused; a failed download writes nothing, so the later file
        // load fails and only logs.
        if (!File.Exists(fullPath) && www.error == null)
        {
            File.WriteAllBytes(fullPath, www.bytes);
            Debug.Log("Download video image " + fullPath);
        }
        string urlRoute = userRoute + "/" + fileName;
        video.GetComponent<Image>().preserveAspect = true;
        // GameObject.Find returns only active objects, so hiding each earlier match makes the next
        // search return an object not yet hidden; the pair found at index stays visible.
        for (int i = 0; i <= index; i++)
        {
            userImge[i] = GameObject.Find("VideoImage");
            userImgeframe[i] = GameObject.Find("VideoFrame");
            if (i != index)
            {
                userImge[i].SetActive(false);
                userImgeframe[i].SetActive(false);
            }
        }
        for (int j = 0; j <= index; j++)
        {
            Debug.Log(j);
            Debug.Log(lastIndex);
            // Runs only in the call where index reaches count - 1; e.g. with count 3 that is index
            // 2, and images 0 to 2 each get an envelope fitter and are parented under their
            // masking frame.
            if (j == lastIndex)
            {

                for (int i = 0; i <= lastIndex; i++)
                {
                    Debug.Log(position);
                    userImge[i].AddComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
                    userImge[i].GetComponent<AspectRatioFitter>().aspectRatio = 0.001f;
                    userImgeframe[i].AddComponent<Mask>();
                    userImge[i].transform.parent = userImgeframe[i].transform;
                }
            }
            // Re-enables every pair the first loop hid.
            userImge[j].SetActive(true);
            userImgeframe[j].SetActive(true);
        }

        using (uwr = UnityWebRequestTexture.GetTexture(GetFileLocation(urlRoute)))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                video.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, DownloadHandlerTexture.GetContent(uwr).width, DownloadHandlerTexture.GetContent(uwr).height), new Vector2(0, 0));
                Debug.Log("Display video image " + position);
            }
        }
    }

    /// <summary>
    /// Maps the type letter to a sprite slot: P 0, E 1, B 2, T 3 and anything else 4, so sprites
    /// needs at least five entries.
    /// </summary>
    private void constructFrame(string type) //Makes the frame by type
    {
        switch (type)
        {
            case "P":
                frame.sprite = sprites[0];
                break;
            case "E":
                frame.sprite = sprites[1];
                break;
            case "B":
                frame.sprite = sprites[2];
                break;
            case "T":
                frame.sprite = sprites[3];
                break;
            default:
                frame.sprite = sprites[4];
                break;
        }
    }

    /// <summary>
    /// Passes the thumbnail URL, route, id and vote string stored by Setup on to the list.
    /// </summary>
    public void ClickRoute() {
        scrollList.GoToVideo(videoThumbnail, route, videoId, passVotes); 
    }
}
