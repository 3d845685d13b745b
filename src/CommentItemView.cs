/*
 * Fills one comment row of a list. Setup writes the name and comment text at once. Unless the path
 * is the literal "vacio", it then downloads the image at that path as a texture in a coroutine and
 * shows it as the profile picture, with the aspect fitter set to the image's width over height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CommentItemView : MonoBehaviour
{
    public Image imgProfile;
    public AspectRatioFitter asfProfile;

    public Text txtName;
    public Text txtComment;

    private Coroutine coroutine;

    #region Public

    public void Setup(string name, string comment, string path)
    {
        SetName(name);
        SetComment(comment);

        if (path != "vacio")
        {
            // One download runs per row at a time; stopping the earlier coroutine means a reused
            // row can't get a picture from its previous Setup call after the new one is set.
            if (coroutine != null)
                StopCoroutine(coroutine);

            coroutine = StartCoroutine(LoadImage(path));
        }
    }
    #endregion

    #region Private

    private void SetName( string name)
    {
        txtName.text = name;
    }

    private void SetComment(string comment)
    {
        txtComment.text = comment;
    }

    private void SetProfile(Sprite sprite, float width, float height)
    {
        imgProfile.sprite = sprite;

        // The zero check avoids a division by zero; a 0-wide or 0-high image leaves the fitter's
        // previous ratio in place.
        if ( width != 0 && height != 0)
            asfProfile.aspectRatio = width / height;
    }
    #endregion

    // Get My Picture from Server
    private IEnumerator LoadImage(string path)
    {
        // get the texture from the server
        var www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(path);

        yield return www.SendWebRequest();

        // On a failed request nothing is set, so the row keeps whatever sprite it already had.
        if (string.IsNullOrEmpty(www.error))
        {
            var myTexture = UnityEngine.Networking.DownloadHandlerTexture.GetContent(www);

            var width = myTexture.width;
            var height = myTexture.height;

            Sprite sprite = Sprite.Create(myTexture, new Rect(0, 0, width, height), new Vector2(0, 0));

            SetProfile(sprite, width, height);

        }
    }
}
