/*
 * Drives the edit-profile panel: it slides the panel in or out by tweening the bottom offset of
 * its RectTransform, and it fills the name and biography inputs from the current user.
 * AddSaveButtonListener and RemoveSaveButtonListener hook and unhook the save handler. That
 * handler fills an empty name from the user, then starts a coroutine that shows the loader and
 * posts the form. The coroutine updates and saves the user only on a "Done" reply, and always
 * reloads the inputs from the user before hiding the loader.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class EditProfileView : MonoBehaviour
{
    public RectTransform rectEditProfile;
    public Button btnBack;
    public Button btnChangeBG;
    public Button btnChangeProfile;
    public Button btnSave;
    public InputField inputUserName;
    public InputField inputBiography;

    public Image imgBackground;
    public Image imgProfile;

    public AspectRatioFitter arfBackground;
    public AspectRatioFitter arfPorfile;
    /// <summary>
    /// Bottom offset while hidden, pushed down by at least the screen height; bottomOut is the
    /// 200-unit offset while shown. Both fields are rewritten by the tweens, so each call resets
    /// them first.
    /// </summary>
    private float bottomIn = UIManager.DEFAULT_HEIGHT;
    private float bottomOut = 200;

    #region Public Methods
    public void ResetView()
    {
        // Parks the panel off-screen at once, without animation, using the larger of
        // DEFAULT_HEIGHT and the screen height: a screen taller than DEFAULT_HEIGHT uses its own
        // height.
        bottomIn = UIManager.DEFAULT_HEIGHT > Screen.height ? UIManager.DEFAULT_HEIGHT : Screen.height;
        rectEditProfile.offsetMin = new Vector2(rectEditProfile.offsetMin.x,
            bottomIn);
    }

    public void ShowEditProfile(bool show, UnityAction callback = null)
    {
        // KillAll stops every running DOTween tween in the app, not only this panel's, so a new
        // slide never competes with an unfinished one.
        DOTween.KillAll();
        // Both ends are recomputed on every call because the tweens below write their progress
        // into these same fields.
        bottomIn = UIManager.DEFAULT_HEIGHT > Screen.height ? UIManager.DEFAULT_HEIGHT : Screen.height;
        bottomOut = 200;

        if (show)
        {
            // get name and biography
            SetNameAndBiography();

            // Showing tweens bottomIn down to 200 over 0.3 s and writes it to offsetMin.y on each
            // update, which slides the panel up into view.
            DOTween.To(() => bottomIn, x => bottomIn = x, bottomOut, 0.3f).OnUpdate(() =>
            {
                rectEditProfile.offsetMin = new Vector2(rectEditProfile.offsetMin.x,
            bottomIn);

            }).OnComplete(() =>
            {
                callback?.Invoke();
                callback = null;
            });
        }
        else
        {
            // Hiding does the reverse, tweening bottomOut from 200 back up to the off-screen
            // value.
            DOTween.To(() => bottomOut, x => bottomOut = x, bottomIn, 0.3f).OnUpdate(() =>
            {
                rectEditProfile.offsetMin = new Vector2(rectEditProfile.offsetMin.x,
            bottomOut);

            }).OnComplete(() =>
            {
                callback?.Invoke();
                callback = null;
            });
        }
    }

    public void SetBackgroundImage ( Sprite sprite, float w = 0f, float h = 0f)
    {
        imgBackground.sprite = sprite;

        if (w != 0 && h != 0)
            arfBackground.aspectRatio = w / h;

    }

    public void SetProfileImage ( Sprite sprite, float w = 0f, float h = 0f)
    {
        imgProfile.sprite = sprite;

        if (w != 0 && h != 0)
            arfPorfile.aspectRatio = w / h;
    }

    public void AddSaveButtonListener ()
    {
        btnSave.onClick.AddListener(UploadInfoToServer);
    }

    public void RemoveSaveButtonListener()
    {
        btnSave.onClick.RemoveListener(UploadInfoToServer);
    }
    #endregion

    #region Private
    private void UploadInfoToServer()
    {
        User user = AppManager.Instance.userController.currentUser;

        // An empty name field is refilled with the stored name, so the post never sends a blank
        // user name.
        if (string.IsNullOrEmpty(inputUserName.text))
        {
            inputUserName.text = user.UserName;
        }

        StartCoroutine(UploadInfoToServerCoroutine());
    }

    private IEnumerator UploadInfoToServerCoroutine()
    {

        AppManager.Instance.loaderUIController.ShowLoader(true);

        User user = AppManager.Instance.userController.currentUser;
        string name = inputUserName.text;
        string bio = inputBiography.text;

        WWWForm postUserData = new WWWForm();
        postUserData.AddField("userIdPost", user.ID);
        postUserData.AddField("userNamePost", name);
        postUserData.AddField("userBioPost", bio);

        WWW upload = new WWW(AppConstants.APP_INFO_EDIT_PROFILE_URL, postUserData);
        yield return upload;

        // Only an exact "Done" reply counts as success; only then is the local user changed and
        // persisted.
        if (upload.text == "Done")
        {
            user.UserName = name;
            user.UserBiography = bio;

            UserDataController.SaveUser();
        }
        else
        {
            Debug.Log(upload.text);
        }

        // Runs on success and on failure alike, so a rejected edit puts the stored values back
        // into the inputs.
        SetNameAndBiography();

        AppManager.Instance.loaderUIController.ShowLoader(false);

    }


    private void SetNameAndBiography()
    {
        User user = AppManager.Instance.userController.currentUser;

        inputBiography.text = user.UserBiography;
        inputUserName.text = user.UserName;
    }
    #endregion
}
