/*
 * Fetches a ranking as one text response from a fixed URL, splits it into records, reads labelled
 * fields out of each record, and fills a UI panel with at most ten pooled buttons. Start and the
 * public Search both do the same thing: they return every current button to the pool and then
 * start the download coroutine. DontDestroyOnLoad is called on this component in Awake. Escape
 * loads the scene named in the "Back_Route" preference, and GoToProfile stores the chosen video id
 * and "TopTen" as that route before it switches scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class TopTenScrollList : MonoBehaviour
{
    public Transform contentPanel;
    public SimpleObjectPool buttonObjectPool;
    /// <summary>
    /// Holds the records from the last response and is overwritten on each refresh.
    /// </summary>
    string[] TopTenList;
    private string TopTenUrl = "https://app.video-contest.example/admin/topten";
    private string userName;
    private string videoId;
    private string userPicture;
    private int numVotes;
    private float valScore;
    private float fill;
 
 
    // Use this for initialization
    void Start()
    {
        RefresDisplay();
    }
 
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene (PlayerPrefs.GetString("Back_Route"));
        }
    }

    //Make the object persistent
    void Awake()
    {
        DontDestroyOnLoad(this); 
    }
 
    public void Search()
    {
        RefresDisplay();
    }
 
    void RefresDisplay()
    {
        RemoveButtons();
        StartCoroutine(AddButtons());
    } 
 
    public IEnumerator AddButtons()
    {
         // Declare and Execute the WWW call
        WWW topTenData = new WWW(TopTenUrl);
        yield return topTenData;
 
        // Check the request page state
        if (topTenData.text != "No existen Registros")
        {
            // Debug
            Debug.Log(topTenData.text);
            string info = topTenData.text;
        

             // Split the response into records
            TopTenList = info.Split(';');

            // i<=9 caps the list at ten rows, and i<Length-1 leaves out the last split element,
            // which holds whatever follows the final ';'. For example, "a;b;c;" splits into 4
            // elements and gives rows 0 to 2, while 15 records give 16 elements and the loop stops
            // at ten rows.
            for (var i=0; i<=9 && i<TopTenList.Length-1; i++)
            {
                userName = GetDataValue(TopTenList[i],"UserName:");
                videoId = GetDataValue(TopTenList[i],"ID:");
                userPicture= GetDataValue(TopTenList[i],"Picture:");
                // Invariant culture makes '.' the decimal separator whatever the device locale is.
                valScore = float.Parse(GetDataValue(TopTenList[i],"Score:"), CultureInfo.InvariantCulture);
                numVotes = Convert.ToInt32(GetDataValue(TopTenList[i],"Votes:"));
                // The bar fill is this score's share of SumTotal, so Score 30 with SumTotal 120
                // gives 0.25.
                fill = valScore / float.Parse(GetDataValue(TopTenList[i],"SumTotal:"), CultureInfo.InvariantCulture);

                GameObject newTopTenButton = buttonObjectPool.GetObject();
                newTopTenButton.transform.SetParent (contentPanel);
                 
                TopTenButtonScript myTopTenButton = newTopTenButton.GetComponent<TopTenButtonScript>();
                // The loop index is passed as the row's rank, starting at 0, along with this list
                // for callbacks.
                myTopTenButton.Setup(userName,videoId,userPicture, fill, numVotes, i, this);
            }
        }
        else
        {
            Debug.Log("No Existen Registros");
        }
    }
 
    // Remove Buttons
    void RemoveButtons()
    {
        // Child 0 is read again on each pass, so the loop ends only once ReturnObject takes that
        // child out of contentPanel.
        while (contentPanel.childCount > 0) 
        {
           GameObject toRemove = contentPanel.GetChild(0).gameObject;
           buttonObjectPool.ReturnObject(toRemove);
        } 
    }

    public void GoToProfile(string idVideo)
    {
        // The profile scene reads "Video_Shoot", and its back navigation uses "Back_Route".
        PlayerPrefs.SetString("Video_Shoot", idVideo);
        PlayerPrefs.SetString("Back_Route", "TopTen");
        SceneManager.LoadScene ("ShootSingleVideo");
    }

    public void BackScene()
    {
        SceneManager.LoadScene ("NewUIExample");
    }

    // Get a value using an specific index from a long string data
    private string GetDataValue(string data, string index)
    {
        // Takes the text after the first occurrence of the label and cuts it at the next '|'. For
        // example, "UserName:ana|ID:7" with "ID:" gives "7", and the last field of a record runs
        // to its end.
        string value = data.Substring(data.IndexOf(index)+index.Length);
        if (value.Contains("|"))
            value = value.Remove (value.IndexOf("|"));
        return value;
    }
}
