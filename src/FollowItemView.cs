/*
 * Shows one entry of a follow list. Setup records the user ID, sets the name and starts a
 * coroutine that asks the profile endpoint for the picture URL, caches the image as a PNG under a
 * per-visitor folder and then shows it. The item's button, wired through AddListener, stores the
 * ID as the profile visitor before it runs the caller's callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class FollowItemView : MonoBehaviour
{

    public Button btnItemView;
    public Image imgProfile;
    public Text txtName;

    #region Public

    private string visitorID = string.Empty;
    private Coroutine coroutine;

    public void Setup ( string id, string name, string path )
    {
        visitorID = id;

        // A reused item stops its previous load, so only the latest Setup sets the picture.
        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(LoadImage(path));

        txtName.text = name;

    }

    // Get My Picture from Server
    private IEnumerator LoadImage( string id)
    {
        WWWForm postUserData = new WWWForm();
        postUserData.AddField("userIdPost", id);

        UnityWebRequest profileData = UnityWebRequest.Post(AppConstants.APP_INFO_PROFILE_URL, postUserData);
        
        
        profileData.useHttpContinue = false;
        profileData.SetRequestHeader("Range", "bytes=0-100");
        yield return profileData.SendWebRequest();


     // The reply text is passed with the "ProfilePic:" key to UserDataController.Parse, and the
     // result is used as the picture URL.
     string photoUrl = UserDataController.Parse(profileData.downloadHandler.text, "ProfilePic:");

        // Cache location is USER_DATA_PATH plus "Visitor/<id>/", and the file is named after the
        // URL's file name without extension; the existence check adds IMG_EXTENTION_PNG.
        string visitorPath = "Visitor/" + id + "/";
        string visitorProfilePath = AppConstants.USER_DATA_PATH + visitorPath;
        string visitorFileName = System.IO.Path.GetFileNameWithoutExtension(photoUrl);



        // The picture is downloaded only when it is not cached yet; on a download error the
        // coroutine ends and the item keeps its old sprite.
        if (!Common.Utils.IsFileExisting(visitorProfilePath + visitorFileName + AppConstants.IMG_EXTENTION_PNG))
        {

        UnityWebRequest www = UnityWebRequest.Get(photoUrl);

       
            yield return www.SendWebRequest();

            if(string.IsNullOrEmpty(www.error))
            {
                Common.Utils.WriteTexture(visitorProfilePath, visitorFileName, www.downloadHandler.data);
            }
            else
            {
                yield break;
            }
        }
        
        
        // The image is then read back from the cache in both cases, whether it was just written or
        // was already there.
        yield return new WaitForEndOfFrame();
        var profileTexture = Common.Utils.ReadTexture(visitorProfilePath, visitorFileName);

        var width = profileTexture.width;
        var height = profileTexture.height;

        Sprite _sprite = Sprite.Create(profileTexture, new Rect(0, 0, width, height), new Vector2(0, 0));

        SetProfileImage(_sprite, width, height);
    }

    private void SetProfileImage( Sprite sprite, float w, float h)
    {
        imgProfile.sprite = sprite;

        if ( w != 0 && h != 0)
            imgProfile.GetComponent<AspectRatioFitter>().aspectRatio = w / h;
    }

    public void AddListener ( UnityAction callback )
    {
        btnItemView.onClick.AddListener(() =>
        {
            // The PlayerPrefs key and the user controller both receive the ID before the callback
            // runs.
            PlayerPrefs.SetString("Profile_Visitor", visitorID);
            AppManager.Instance.userController.SetVisitorID(visitorID);
            callback?.Invoke();
        });
    }

    public void RemoveListner(UnityAction callback )
    {
        btnItemView.onClick.RemoveListener(callback);
    }

    public void RemoveAllListener()
    {
        btnItemView.onClick.RemoveAllListeners();
    }

    #endregion
}
