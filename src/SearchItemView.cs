/*
 * Shows one user row in search results. Setup stores the user id, starts a download of the profile
 * picture, sets the name and asks the server whether the current user already follows this one.
 * The follow check and the follow request both post the current user's ID and this row's ID as
 * form fields, and their replies switch between the following marker and the follow button.
 * Listeners are added and removed by the caller, and OnClickFollow uses the id stored by Setup, so
 * Setup must run first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

public class SearchItemView : MonoBehaviour
{
    public GameObject goFollowing;
    public Button btnFollow;
    public Button btnProfile;
    public Text txtUserName;
    public Image imgProfile;
    public AspectRatioFitter asfProfile;
    /// <summary>
    /// Set by Setup and read by OnClickFollow when the follow button is pressed; it stays null
    /// until Setup runs.
    /// </summary>
    private string userID;
    // The picture this item made last; it is destroyed when the next one is set.
    private Sprite loadedPicture;

    public void Setup(string name, string id, string path)
    {
        userID = id;

        // The literal "vacio" means there is no picture. In that case no download starts and the
        // image keeps whatever sprite it already had.
        if (path != "vacio")
        {
            StartCoroutine(LoadPictureCoroutine(path));
        }

        SetName(name);
        StartCoroutine(CheckFollowCoroutine(userID));
    }

    #region Listeners methods

    public void AddFollowButtonListener()
    {
        btnFollow.onClick.AddListener(OnClickFollow);
    }

    public void RemoveFollowButtonListener()
    {
        btnFollow.onClick.RemoveListener(OnClickFollow);
    }

    public void RemoveAllListener()
    {
        btnFollow.onClick.RemoveAllListeners();
        btnProfile.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Each call wraps the callback in a new lambda, so RemoveListener cannot detach it and only
    /// RemoveAllListener clears it. A null callback still adds a listener that does nothing.
    /// </summary>
    public void AddProfileButtonListener(UnityAction callback = null)
    {
        btnProfile.onClick.AddListener(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    private void OnClickFollow()
    {
        StartCoroutine(FollowCoroutine(userID));
    }

    #endregion Listeners methods

    #region Private methods
    private void SetName(string name)
    {
        txtUserName.text = name;
    }

    private void SetProfile(Sprite sprite, float width = 0f, float height = 0f)
    {
        imgProfile.sprite = sprite;

        // A zero width or height keeps the previous aspect ratio and avoids dividing by zero. For
        // example, a 400 by 200 texture gives a ratio of 2.
        if (width != 0f && height != 0f)
        {
            asfProfile.aspectRatio = width / height;
        }
    }
    #endregion Private methods

    #region Utils

    /// <summary>
    /// At any time only one of the following marker and the follow button is visible.
    /// </summary>
    private void ShowFolliwing(bool show)
    {
        goFollowing.SetActive(show);
        btnFollow.gameObject.SetActive(!show);
    }
    #endregion Utils

    #region Coroutines
    private IEnumerator LoadPictureCoroutine(string url)
    {
        using var profileData = new WWW(url);

        while (!profileData.isDone)
        {
            yield return null;
        }

        Texture2D texture = profileData.texture;
        var width = texture.width;
        var height = texture.height;

        Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0, 0));
        // Destroying the old sprite and its texture frees the picture that is being replaced, so
        // repeated Setup calls do not pile up textures.
        if (loadedPicture != null)
        {
            Destroy(loadedPicture.texture);
            Destroy(loadedPicture);
        }
        loadedPicture = newSprite;

        SetProfile(newSprite, width, height);
    }

    private IEnumerator CheckFollowCoroutine(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", MonoSingleton<AppManager>.Instance.userController.currentUser.ID);
        form.AddField("userIdVisitorPost", id);

        var checkIsFollowing = new WWW(AppConstants.APP_GET_FOLLOWONE_URL, form);

        yield return checkIsFollowing;

        // Any reply text other than that exact string counts as following.
        var isFollowing = !checkIsFollowing.text.Equals("No existen Registros");

        ShowFolliwing(isFollowing);
    }

    private IEnumerator FollowCoroutine(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdPost", MonoSingleton<AppManager>.Instance.userController.currentUser.ID);
        form.AddField("userIdVisitorPost", id);
        form.AddField("type", "2");

        var followUser = new WWW(AppConstants.APP_ADD_FOLLOW_URL, form);

        yield return followUser;

        if (!followUser.isDone)
        {
            yield return null;
        }

        // A failed request or a follow the server did not add leaves the follow button.
        if (!string.IsNullOrEmpty(followUser.error) || followUser.text.Equals("No existen Registros"))
        {
            yield break;
        }

        ShowFolliwing(true);
    }

    #endregion Coroutines
}
