/*
 * Searches other users by name and fills a scrolling list with pooled result items, each with
 * follow and profile buttons. SearchCoroutine chains three form posts in order. The first fetches
 * the current user's profile and stores the user name, the second fetches the follow list, and the
 * third runs the search. Results are read from semicolon-separated text fields through
 * UserDataController.Parse. Pooled items are returned both at the start of each search and on
 * Back, so repeated searches do not stack old rows.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SearchMenuController : UIBaseController
{
    #region Properties

    private SearchMenuUIView searchView;
    
    private string[] followList;
    private string[] userList;
    /// <summary>
    /// Only set when the follow request returns records; the search results do not read it here.
    /// </summary>
    private int followCount;
    #endregion
    #region UIController

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        searchView = (SearchMenuUIView)baseView;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        RemoveListener();
        searchView.Clean();
    }

    public override void Initialize()
    {
        searchView.Init();
    }
    #endregion

    #region Private Methods

    #region private Add listeners

    private void AddListener()
    {
        searchView.btnBack.onClick.AddListener(OnClickBack);
        searchView.btnSearch.onClick.AddListener(OnClickSearch);
    }

    private void RemoveListener()
    {
        searchView.btnBack.onClick.RemoveListener(OnClickBack);
        searchView.btnSearch.onClick.RemoveListener(OnClickSearch);
    }
    #endregion

    #region private Callbacks

    private void OnClickBack()
    {
        ShowNextState(appManager.previousState);

        // Returns the pooled result rows, so they do not stay under this view after leaving.
        appManager.poolManager.ResetObjectList(AppConstants.SEARCH_ITEM_PREFAB);
    }

    private void OnClickSearch()
    {
        SearchFriends();
    }
    #endregion

    #region search

    private void SearchFriends()
    {
        StartCoroutine(SearchCoroutine());
    }

    private IEnumerator SearchCoroutine()
    {
        User currentUser = appManager.userController.currentUser;
        appManager.loaderUIController.ShowLoader(true, "Searching...");
        // Clears the previous results before the new request, so two searches in a row show only
        // the latest rows.
        appManager.poolManager.ResetObjectList(AppConstants.SEARCH_ITEM_PREFAB);

        //Search Data
        string search = searchView.inputSearch.text;
        WWWForm searchPostForm = new WWWForm();
        // A null input is sent as an empty search string.
        searchPostForm.AddField("searchPost", search ?? "");

        //Follow Data
        WWWForm userIDPostForm = new WWWForm();
        userIDPostForm.AddField("userIdPost", currentUser.ID.ToString());
        userIDPostForm.AddField("type", "2");

        //User Data
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", currentUser.ID.ToString());
        WWW profileUserData = new WWW(AppConstants.APP_INFO_USER_URL, form);
        yield return profileUserData;
        // The fetched name is saved, and it is also parsed again in the loop to hide the current
        // user from the results.
        PlayerPrefs.SetString("User_Name", UserDataController.Parse(profileUserData.text, "UserName:"));

        WWW followData = new WWW(AppConstants.APP_INFO_GETUSER_FOLLOW_URL, userIDPostForm);
        yield return followData;

      
        // The server's fixed no-records reply is compared as exact text; any other reply is split
        // into entries.
        if (followData.text != "No existen Registros")
        {
            followList = followData.text.Split(';');
            followCount = System.Convert.ToInt32(UserDataController.Parse(followList[0], "NumFollow:"));
        }

        WWW userSearchData = new WWW(AppConstants.APP_USER_SEARCH_URL, searchPostForm);
        yield return userSearchData;
        if (userSearchData.text == "No existen Registros")
        {
            searchView.txtNotification.gameObject.SetActive(true);
            searchView.SetTextNotification(TextConstants.NOTIF_USER_NOTFOUND);
        }
        else
        {
            searchView.txtNotification.gameObject.SetActive(false);
            userList = userSearchData.text.Split(';');
            // The count comes from the first entry, and the loop then reads entries 0 to count
            // minus one, so entry 0 is also read as a user.
            int numUsers = System.Convert.ToInt32(UserDataController.Parse(userList[0], "NumUsers:"));
            for (int i = 0; i < numUsers; i++)
            {
                
                // Skips the row whose user name equals the current user's own name.
                if (UserDataController.Parse(userList[i], "UserName:") != UserDataController.Parse(profileUserData.text, "UserName:"))
                {

                    string username = UserDataController.Parse(userList[i], "UserName:");
                    string userId = UserDataController.Parse(userList[i], "ID:");
                    string picture = UserDataController.Parse(userList[i], "Picture:");

                    GameObject searchItemGO = appManager.poolManager.GetObject(AppConstants.SEARCH_ITEM_PREFAB);
                    searchItemGO.transform.SetParent(searchView.rectContent);
                    // Position and scale are reset after SetParent, because a pooled object keeps
                    // the transform it had before.
                    searchItemGO.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    searchItemGO.transform.localScale = Vector3.one;

                    SearchItemView searchItem = searchItemGO.GetComponent<SearchItemView>();
                    // Clears listeners left from an earlier use of this pooled item before adding
                    // new ones, so one click does not fire several callbacks.
                    searchItem.RemoveAllListener();
                    searchItem.AddFollowButtonListener();

                    searchItem.Setup(username, userId, picture);
                    searchItem.AddProfileButtonListener(delegate {

                        // A click on another user stores their ID as the visited profile and opens
                        // it as a visitor view; a click on the user's own row opens it as their
                        // own profile.
                        if (currentUser.ID != int.Parse(userId))
                        {
                            PlayerPrefs.SetString("Profile_Visitor",userId);
                            appManager.SetProfileType(ProfileType.VISITOR);
                        }
                        else
                        {
                            appManager.SetProfileType(ProfileType.OWN);
                        }

                        MonoSingleton<AppManager>.Instance.userController.SetVisitorID(userId);
                        ShowNextState(UIAppState.PROFILE_UI);

                    });
                        
                }
            }
        }
        // The loader is hidden after all requests, on both the no-results path and the results
        // path.
        appManager.loaderUIController.ShowLoader(false);
    }
    #endregion
    #endregion
}
