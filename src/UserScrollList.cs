/*
 * Searches users by the text in an input field and fills a panel with pooled UserButtonScript
 * rows. AddButtons runs three requests in order: the current user's profile, which stores
 * "User_Name" and identifies the user's own entry, then the user's follow list, then the search.
 * Each search record is checked against the follow list to give a "Yes" or "No" flag for its row.
 * Rows call back into GoToProfile, which stores the visitor id and loads the visitor scene, and
 * into FollowProfile, which posts a follow request. The Back button and Escape both load the scene
 * stored in "Back_Route".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class UserScrollList : MonoBehaviour
{
    public Transform contentPanel;
    public SimpleObjectPool buttonObjectPool;
    public Button Back; //Back Button
    public InputField searchInput;
    public GameObject textoResultado;

    string[] UsersList;
    string[] FollowList;
    string userName;
    public Text profileUserName;
    string userId;
    string userPicture;
    private string UserSearchUrl = "https://app.video-contest.example/admin/usersearch";
    private string UsrProfileInfoUrl = "https://app.video-contest.example/admin/infouser";
    private string UserAddFollowUrl = "https://app.video-contest.example/admin/addfollow";
    private string UserFollowUrl = "https://app.video-contest.example/admin/getfollow";
    /// <summary>
    /// Set to "Yes" or "No" for each row before that row is set up.
    /// </summary>
    string followVerify = "No";
    string searchUser;
    /// <summary>
    /// This count comes from the NumFollow field of the first follow record and bounds the scan of
    /// FollowList.
    /// </summary>
    int numFollowCheck;



    // Use this for initialization
    void Start()
    {
        Back.onClick.AddListener (BackScene);
    }
 
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackScene ();
        }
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
        // The search text is captured when the coroutine starts, so edits made during the requests
        // are not used.
        searchUser = searchInput.text;
        //Form creation
        WWWForm form = new WWWForm();
        // Add some parameters
        form.AddField("searchPost", searchUser ?? ""); 
        WWWForm formFollow = new WWWForm();
        // Add some parameters
        formFollow.AddField("userIdPost", ""+PlayerPrefs.GetInt("User_ID"));
        formFollow.AddField("type","2");

        WWWForm formProfile = new WWWForm();
        //Get Profile info/User Name
        formProfile.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        WWW profileData = new WWW(UsrProfileInfoUrl, formProfile);
        yield return profileData;
        // "User_Name" is refreshed from the profile response on every search.
        PlayerPrefs.SetString("User_Name", GetDataValue(profileData.text,"UserName:"));

        WWW followData = new WWW(UserFollowUrl,formFollow);
        yield return followData;
        if (followData.text != "No existen Registros") 
        {
            string FollowInfo = followData.text;

            FollowList = FollowInfo.Split (';');
            Debug.Log ("Follow List  : " + FollowList);
            // Convert.ToInt32 throws a FormatException when the field is not numeric, which ends
            // the coroutine before the search runs.
            numFollowCheck = Convert.ToInt32(GetDataValue(FollowList[0],"NumFollow:"));
            Debug.Log("numFollowCheck  :  " + numFollowCheck);
        }


        WWW usersData = new WWW(UserSearchUrl,form);
        yield return usersData;

 
        // Check the request page state
        if (usersData.text == "No existen Registros")
        {
            Debug.Log("No Existen Registros info url");
            textoResultado.SetActive (true);
        }
        else
        {

            textoResultado.SetActive (false);

            //generate list
            string info = usersData.text;

     

            // Split the response into records
            UsersList = info.Split(';');
            // The row count comes from the NumUsers field rather than from the array length, and
            // the loop indexes UsersList up to that count.
            int numUsers = Convert.ToInt32(GetDataValue(UsersList[0],"NumUsers:"));


            for (var i=0; i<numUsers; i++)
            {
                Debug.Log("checking");
                Debug.Log (GetDataValue(profileData.text,"UserName:"));

                // A record whose name equals the current user's name is left out, so users do not
                // see themselves. The match is by name, not by id.
                if (GetDataValue (UsersList [i], "UserName:") != GetDataValue (profileData.text, "UserName:")) 
                {
                    Debug.Log ("UserList :  " + UsersList [i]);

                    userName = GetDataValue (UsersList [i], "UserName:");
                    userId = GetDataValue (UsersList [i], "ID:");
                    Debug.Log ("UserList :  " + userId);
                    userPicture = GetDataValue (UsersList [i], "Picture:");

                    GameObject newButton = buttonObjectPool.GetObject ();
                    newButton.transform.SetParent (contentPanel);

                    Debug.Log ("numFollowCheck1  :  " + numFollowCheck);
                    followVerify = "No";
                    // Compares each follow record's UserId with this row's ID, and any match sets
                    // "Yes". The work grows as the number of users times the number of follows.
                    for (var j=0; j < numFollowCheck; j++) {
                        if (GetDataValue (FollowList [j], "UserId:") == GetDataValue (UsersList [i], "ID:")) {
                            followVerify = "Yes";
                        }
                    }
                    UserButtonScript myButton = newButton.GetComponent<UserButtonScript> ();
                    myButton.Setup (userName, userId, userPicture,followVerify, this);
                }
            }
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

    public void GoToProfile(string idVisitor)
    {
        // The visitor profile scene reads "Profile_Visitor" to decide whom to show.
        PlayerPrefs.SetString ("Profile_Visitor", idVisitor);
        SceneManager.LoadScene ("ProfileVisitor");
    }

    public void FollowProfile(string idVisitor)
    {
        StartCoroutine(Follow(idVisitor));
    }

    IEnumerator Follow(string id)
    {
        Debug.Log ("en tro en el follow");
        WWWForm form = new WWWForm();
        // Add some parameters
        form.AddField("userIdPost", PlayerPrefs.GetInt("User_ID"));
        form.AddField ("userIdVisitorPost", id);
        // Type "2" is the same value used when the follow list is fetched.
        form.AddField("type","2");

        WWW profileData = new WWW(UserAddFollowUrl, form);
        yield return profileData;
        Debug.Log (profileData.text);
    }

    public void BackScene()
    {
        // Loads whatever scene name is stored in "Back_Route".
        SceneManager.LoadScene (PlayerPrefs.GetString("Back_Route"));
    }

    // Get a value using an specific index from a long string data
    private string GetDataValue(string data, string index)
    {
        // Returns the text between the label and the next '|'. For example, "ID:12|UserName:bo"
        // with "UserName:" gives "bo".
        string value = data.Substring(data.IndexOf(index)+index.Length);
        if (value.Contains("|"))
            value = value.Remove (value.IndexOf("|"));
        return value;
    }

}
