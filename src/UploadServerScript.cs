using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Video;

public class UploadServerScript : MonoBehaviour {

    private string m_URL = "https://app.video-contest.example/admin/upload_video";
    private string m_URL2 = "/storage/emulated/0/DCIM/";
    private string path;
    private int player_id;
    public Text loadingText;
    public Text upload_text;
    public VideoPlayer transition;
    public GameObject player;
    public GameObject transitionObj;
    public GameObject playerRecord;
    public GameObject buttonsUpload;
    public GameObject Uploading;
    public GameObject Uploading2;

    // Use this for initialization
    void Awake () 
    {
        // The id is read once per scene load, so a later change to "User_ID" does not reach
        // uploads.
        player_id = PlayerPrefs.GetInt ("User_ID");
        Debug.Log("Player_ID  : " + PlayerPrefs.GetInt ("User_ID"));
	}

    IEnumerator UploadFileCo(string localFileName,string uploadURL, string type)
    {
        buttonsUpload.SetActive (false);
        Uploading.SetActive (true);
       
        Debug.Log ("11111111111111111");
        

        using WWW localFile = new WWW("file:///" + localFileName);
        yield return localFile;

        // A failed read restores the buttons and stops before any request is sent.
        if (localFile.error == null)
            Debug.Log("Loaded file successfully");
        else
        {
            Debug.Log("Open file error: "+localFile.error);
            Uploading.SetActive (false);
            buttonsUpload.SetActive (true);
            yield break; 
            //EXITS EARLY if error
        }
        Debug.Log ("22222222222222222222222222222222222222");
        //here the file is open, upload it
        WWWForm postForm = new WWWForm();

        // The full local path is sent as the file name, and the MIME type is fixed at video/mp4.
        postForm.AddBinaryData("theFile",localFile.bytes,localFileName,"video/mp4");
        postForm.AddField ("iduserPost", player_id);
        postForm.AddField ("type", type);

        Debug.Log ("3333333333333333333333333333333333333333333333333333333333333333");

        using UnityWebRequest www = UnityWebRequest.Post (uploadURL, postForm);
        yield return www.SendWebRequest ();

        Debug.Log ("5555555555555555555555555555555555555555555555555555555555555555555555555555");

        // The progress panel is hidden before the result is checked, so both outcomes clear it.
        Uploading.SetActive (false);
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log (www.error);
            buttonsUpload.SetActive (true);
            yield break;
        }
        // After a success the upload buttons stay hidden and only the confirmation panel flashes.
        Uploading2.SetActive (true);
        yield return new WaitForSeconds (4);
        Uploading2.SetActive (false);
    }

    public void UploadDraft()
    {
        // "D" and "E" are the only two type values sent, and both go to the same URL.
        string type = "D";
        StartCoroutine (UploadFileCo (PlayerPrefs.GetString ("path_video"), m_URL, type));
    }

    public void UploadEvent()
    {
        string type = "E";
        StartCoroutine (UploadFileCo (PlayerPrefs.GetString ("path_video"), m_URL, type));
    }
}
