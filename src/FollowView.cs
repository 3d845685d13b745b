/*
 * Shows a sliding panel that lists the followers or followed users for the current follow ID,
 * which it fetches from a web endpoint. Select stores a visitor name and starts one load
 * coroutine, replacing any load still running. The coroutine either shows a notice for an empty
 * result or fills the content area with pooled item views. ShowFollow and ResetView move the panel
 * by setting or tweening its bottom offset.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FollowView : MonoBehaviour
{
    public enum FollowType
    {
        FOLLOWING,
        FOLLOWER,
    }

    public RectTransform rectFollow;
    public RectTransform rectContent;
    public Text txtTitle;
    public Text txtNotif;
    public Button btnBack;
    private float bottomIn = UIManager.DEFAULT_HEIGHT;
    private float bottomOut = 200f;
    private Coroutine coroutine;
    private string visitorName = string.Empty;

    public void ResetView()
    {
        // Takes the larger of the default height and the screen height, which is the same hidden
        // offset that ShowFollow starts from.
        bottomIn = UIManager.DEFAULT_HEIGHT > Screen.height ? UIManager.DEFAULT_HEIGHT : Screen.height;
        rectFollow.offsetMin = new Vector2(rectFollow.offsetMin.x, bottomIn);
    }

    public void Select(FollowType type, string name)
    {
        visitorName = name;
        LoadContent(type);
    }

    public void ShowFollow(bool show, UnityAction callback = null)
    {
        // Kills every active DOTween tween, not only this panel's, so an interrupted slide cannot
        // keep writing the offset after these values are reset.
        DOTween.KillAll(false);
        bottomIn = UIManager.DEFAULT_HEIGHT > Screen.height ? UIManager.DEFAULT_HEIGHT : Screen.height;
        bottomOut = 200;
        if (show)
        {
            // Showing tweens bottomIn down to 200 over 0.3 s. For example, on a 2400-pixel screen
            // taller than the default height, the offset moves from 2400 to 200.
            DOTween.To(
                () => bottomIn,
                x => bottomIn = x,
                bottomOut,
                0.3f
            ).OnUpdate(() =>
            {
                rectFollow.offsetMin = new Vector2(rectFollow.offsetMin.x, bottomIn);
            })
            .OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                    // Clearing the captured delegate keeps the callback from running more than
                    // once.
                    callback = null;
                }
            });
        }
        else {
            DOTween.To(
                () => bottomOut,
                x => bottomOut = x,
                bottomIn,
                0.3f
            ).OnUpdate(() =>
            {
                rectFollow.offsetMin = new Vector2(rectFollow.offsetMin.x, bottomOut);
            })
            .OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                    callback = null;
                }
            });
        }
    }

    public void SetTitle(string title)
    {
        txtTitle.text = title;
    }

    public void SetNotification(string notif)
    {
        txtNotif.text = notif;
    }

    private void LoadContent(FollowType type)
    {
        // Stopping the previous load keeps two responses from filling the same list when Select is
        // called again before a load finishes.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(LoadContentCoroutine(type));
    }

    public IEnumerator LoadContentCoroutine(FollowType type)
    {
        SetTitle(type == FollowType.FOLLOWER ? "FOLLOWERS" : "FOLLOWING");
        txtNotif.gameObject.SetActive(false);

        MonoSingleton<PoolManager>.Instance.ResetObjectList(AppConstants.FOLLOW_ITEM_PREFAB);

        WWWForm form = new WWWForm();
        // The request uses the user controller's follow ID; visitorName only feeds the empty-list
        // notice. The type field is "1" for followers and "2" for following.
        form.AddField("userIdPost", MonoSingleton<AppManager>.Instance.userController.followID);
        form.AddField("type", type == FollowType.FOLLOWER ? "1" : "2");

        UnityWebRequest followersData = UnityWebRequest.Post(AppConstants.APP_INFO_GETUSER_FOLLOW_URL, form);

        yield return followersData.SendWebRequest();

        string response = followersData.downloadHandler.text;

        // Only an exact match on this fixed body counts as empty; any other body is parsed as a
        // list.
        var isNotFollow = followersData.downloadHandler.text == "No existen Registros";
        txtNotif.gameObject.SetActive(isNotFollow);
        if (isNotFollow)
        {
            bool isEmpty = string.IsNullOrEmpty(visitorName);
            SetNotification(type == FollowType.FOLLOWER ? string.Format(TextConstants.NOTIF_FOLLOWER, isEmpty ? "you" : visitorName)
                : string.Format(TextConstants.NOTIF_FOLLOW, isEmpty ? "You" : visitorName));
        }
        else
        {
            // The body is a ';'-separated list of records, and the count comes from the NumFollow
            // field of the first record. For example, a count of 3 reads records 0, 1 and 2.
            // Convert.ToInt32 throws on non-numeric text, which stops the coroutine.
            string[] followersList = response.Split(char.Parse(";"));

            int numFollow = Convert.ToInt32(UserDataController.Parse(followersList[0], "NumFollow:"));

            for (int i = 0; i < numFollow; i++)
            {
                // Follower records are identified by their UserId field, and followed users by
                // their UserFollow field.
                string followId = type == FollowType.FOLLOWER ? UserDataController.Parse(followersList[i], "UserId:") : UserDataController.Parse(followersList[i], "UserFollow:");
                string followName = UserDataController.Parse(followersList[i], "UserName:");

                GameObject followItemGO = MonoSingleton<PoolManager>.Instance.GetObject(AppConstants.FOLLOW_ITEM_PREFAB);
                followItemGO.transform.SetParent(rectContent);
                followItemGO.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                followItemGO.transform.localScale = Vector3.one;

                FollowItemView followItemView = followItemGO.GetComponent<FollowItemView>();
                followItemView.RemoveAllListener();
                followItemView.Setup(followId, followName, followId);
                // Tapping an item sets the visitor profile type and moves the profile menu to the
                // profile state.
                followItemView.AddListener(() =>
                {
                    MonoSingleton<AppManager>.Instance.SetProfileType(ProfileType.VISITOR);

                    MonoSingleton<AppManager>.Instance.profileMenuUIController.GoToNextState(UIAppState.PROFILE_UI);
                });
                // Waiting for the end of each frame adds one item per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        yield break;
    }
}
