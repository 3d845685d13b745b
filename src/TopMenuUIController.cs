/*
 * Builds the top-ten list. On entry it returns the old rows to the pool and empties the
 * single-video controller's player dictionary. It then fetches the ranking, splits the reply into
 * entries and fills one pooled row per entry. Picking a row opens the single-video state, and Back
 * preloads the current video before returning to the video state.
 */
using Common;
using DG.Tweening;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class TopMenuUIController : UIBaseController
{
    #region Variables

    private TopMenuUIView topMenuView;
    #endregion

    #region Unity LifeCycle
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        topMenuView = baseView as TopMenuUIView;
    }
    #endregion

    #region Base Class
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
        topMenuView.Clean();
    }

    public override void Initialize()
    {
        topMenuView.Init();
        CreateTopContent();
    }
    #endregion

    #region Functions

    private void AddListener()
    {
        topMenuView.btnBack.onClick.AddListener(OnClickBack);
    }

    private void RemoveListener()
    {
        topMenuView.btnBack.onClick.RemoveListener(OnClickBack);
    }

    #endregion

    #region Button Listener

    private void OnClickBack()
    {
        appManager.videoMenuUIController.PreloadCurrentVideo(() => ShowNextState(UIAppState.VIDEO_UI, 2));
    }

    #endregion

    #region Load Data

    private void CreateTopContent()
    {
        StartCoroutine(CreateTopContentCoroutine());
    }

    public IEnumerator CreateTopContentCoroutine()
    {
        appManager.loaderUIController.ShowLoader(true);
        appManager.poolManager.ResetObjectList(AppConstants.TOP_PREFAB);
        // Clearing here keeps players from a previous list from lingering alongside the new rows.
        appManager.singleVideoMenuUIController.ClearVideoDictionary();
        using UnityWebRequest topTenData = UnityWebRequest.Get(AppConstants.APP_TOPTEN_URL);
        yield return topTenData.SendWebRequest();
        bool isError = !string.IsNullOrEmpty(topTenData.error);
        // The server answers with this exact text when there are no entries; a failed request
        // lists none either.
        if (isError || topTenData.downloadHandler.text == "No existen Registros")
        {
            Debug.Log("No Existen Registros");
        }
        else
        {
            string response = topTenData.downloadHandler.text;
            string[] topTenList = response.Split(new char[] { ';' });
            
            // The last piece of the split is skipped. For a reply such as "a;b;" that is the empty
            // tail, leaving two rows.
            for (int i = 0; i < topTenList.Length - 1; i++)
            {
                string split = topTenList[i];
                string userName = UserDataController.Parse(split, "UserName:");
                string id = UserDataController.Parse(split, "ID:");
                string picture = UserDataController.Parse(split, "Picture:");
                string scoreString = UserDataController.Parse(split, "Score:");
                // A missing score counts as 0. The server writes decimals with a dot.
                float score = String.IsNullOrEmpty(scoreString) ? 0 : float.Parse(scoreString, CultureInfo.InvariantCulture);
                string votesString = UserDataController.Parse(split, "Votes:");
                // A missing or non-numeric vote count counts as 0.
                int.TryParse(votesString, out int votes);
                // Matches the 0 to 100 percent scale that the single-video controller posts as a
                // score.
                float currentRecord = 100;

                UserVideo userVideo = new UserVideo();    
                userVideo.UserName = userName;
                userVideo.VideoID = id;
                userVideo.UserProfilePicture = picture;
                userVideo.Score = score;
                userVideo.Total = currentRecord;
                userVideo.Votes = votes.ToString();
                GameObject go = appManager.poolManager.GetObject(AppConstants.TOP_PREFAB);
                go.transform.SetParent(topMenuView.rectContent);
                go.GetComponent<RectTransform>().anchoredPosition3D = UnityEngine.Vector3.zero;
                go.transform.localScale = UnityEngine.Vector3.one;
                TopView topView = go.GetComponent<TopView>();
                // Pooled rows may still carry listeners from an earlier fill, so they are cleared
                // before Setup adds the new one.
                topView.RemoveAllListener();
                // i is the row's zero-based position in the server's order.
                topView.Setup(i, userVideo, 
                    () => ShowNextState(UIAppState.SINGLE_VIDEO_UI)
                );
                // Adds one row per frame.
                yield return new WaitForEndOfFrame();
            }
        }
        // The loader is hidden whether or not any rows were built.
        appManager.loaderUIController.ShowLoader(false);
    }

    #endregion
}
