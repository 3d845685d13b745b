using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// One top-ten entry. Setup fills it and starts the thumbnail load; a click asks the owning scroll
/// list to open the profile.
/// </summary>
public class TopTenButtonScript : MonoBehaviour
{
    public Button topTenBtn;
    public Text userName;
    public Text numberVotes;
    public Image videoImage;
    public Image StarsFill;

    UnityWebRequest uwr;
    TopTenScrollList scrollList;

    string vidId;

    public static string GetFileLocation (string relativePath)
    {
        return "file://" + Path.Combine (Application.persistentDataPath, relativePath);
    }//end of get file location

    // Start is called before the first frame update
    void Start ()
    {
        topTenBtn.onClick.AddListener (ClickRoute);   
    }//end of start

    /// <summary>
    /// Thumbnails are cached by the picture's file name: ".../profile33.png" is saved as
    /// "topprofile33.png". Once a file exists for a picture it is never downloaded again; a failed
    /// download is not saved.
    /// </summary>
    IEnumerator ChangeImageCo (string route, int pos)
    {
        string cachedFileName = "top" + Path.GetFileName (route);

        var directoryURL = Path.Combine (Application.persistentDataPath);//getting directory file url

        if (!File.Exists (Path.Combine (Path.Combine (directoryURL), cachedFileName))) {
            Debug.Log (directoryURL);
            // Check if the Directory exists.
            if (!Directory.Exists (directoryURL)) {
                Directory.CreateDirectory (directoryURL);//creating firectory
            }

            // Polled once per frame until the download finishes.
            WWW www = new WWW (route);

            while (!www.isDone) {
                yield return null;
            }

            Debug.Log (route);
            if (www.error != null) {
                Debug.Log (www.error);
                yield break;
            }

            int p = pos + 1;

            Debug.Log ("Success x = " + p);

            // a (png) file is saved.
            // The file must be written before the request below reads it back.
            File.WriteAllBytes (Path.Combine (directoryURL, cachedFileName), www.bytes);
        }//checking for file existence ends here

        // Always loads from the cached file, never from route directly.
        using (uwr = UnityWebRequestTexture.GetTexture (GetFileLocation (cachedFileName))) {
            yield return uwr.SendWebRequest ();

            if (uwr.isNetworkError || uwr.isHttpError) {
                Debug.Log (uwr.error);
            } else {
                // The sprite covers the whole texture, with its pivot at the bottom-left.
                videoImage.sprite = Sprite.Create (DownloadHandlerTexture.GetContent (uwr), new Rect (0, 0, DownloadHandlerTexture.GetContent (uwr).width, DownloadHandlerTexture.GetContent (uwr).height), new Vector2 (0, 0));
            }
        }
    }//end of change image co

    /// <summary>
    /// pos is the zero-based rank. 0 is yellow, 1 and 2 are red, and every other rank is cyan.
    /// </summary>
    public void Setup (string usrName, string videoId, string videoPic, float fillAmount, int votes, int pos, TopTenScrollList currentScrollTop)
    {
        userName.text = usrName;

        // The coroutine finishes after Setup returns, so the thumbnail appears later than the
        // text.
        StartCoroutine (ChangeImageCo (videoPic, pos));

        vidId = videoId;
        numberVotes.text = votes + " votes";
        StarsFill.fillAmount = fillAmount;

        scrollList = currentScrollTop;

        switch (pos) {
        case 0:
            var buttonColors0 = topTenBtn.colors;
            buttonColors0.normalColor = Color.yellow;
            buttonColors0.highlightedColor = new Color32 (255, 230, 0, 1);//button for highligting

            topTenBtn.colors = buttonColors0;
            break;
        case 1:
            var buttonColors1 = topTenBtn.colors;
            buttonColors1.normalColor = Color.red;
            buttonColors1.highlightedColor = new Color32 (238, 0, 27, 1);//button for highligting

            topTenBtn.colors = buttonColors1;
            break;
        case 2:
            var buttonColors2 = topTenBtn.colors;
            buttonColors2.normalColor = Color.red;
            buttonColors2.highlightedColor = new Color32 (238, 0, 27, 1);//button for highligting

            topTenBtn.colors = buttonColors2;
            break;
        default:
            var buttonColors = topTenBtn.colors;
            buttonColors.normalColor = Color.cyan;
            buttonColors.highlightedColor = new Color32 (0, 151, 217, 1);//button for highligting

            topTenBtn.colors = buttonColors;
            break;
        }

    }//end of set up

    public void ClickRoute ()
    {
        // Setup must have run first; scrollList is only assigned there.
        scrollList.GoToProfile (vidId);
    }//end of click route

    public void TurnYellow (Button btn)
    {
        var buttonColor = btn.colors;
        buttonColor.normalColor = Color.red;
        buttonColor.highlightedColor = new Color32 (255, 100, 100, 255);//button for highligting

        btn.colors = buttonColor;
    }//end of turn yellow
}//end of top ten button script
