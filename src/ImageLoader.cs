/*
 * Loads a PNG from the app's streaming assets folder as a texture and shows it on UsrImage. Start
 * logs the data paths and starts the load.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ImageLoader : MonoBehaviour
{
    private String customTextureFilename = "myDownloadedFile.png";
    public Image UsrImage;
    private UnityWebRequest uwr;



    public static string GetFileLocation(string relativePath)
    {
        return "file://"
            + System.IO.Path.Combine(Application.streamingAssetsPath, relativePath);
    }
    public void Start()
    {
        UnityEngine.Debug.Log("welcome Jordan");
        UnityEngine.Debug.Log(Application.persistentDataPath);
        UnityEngine.Debug.Log(Application.streamingAssetsPath);


        StartCoroutine(ChangeImageCo());
    }

    IEnumerator ChangeImageCo()
    {
        // The using block disposes the request once the sprite is built or the error is logged.
        using (uwr = UnityWebRequestTexture.GetTexture((GetFileLocation(customTextureFilename))))
        {
            yield return uwr.SendWebRequest();

            // On failure the error is only logged and the image keeps its current sprite.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                UnityEngine.Debug.Log(uwr.error);
            }
            else
            {
                UsrImage.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, DownloadHandlerTexture.GetContent(uwr).width,
                    DownloadHandlerTexture.GetContent(uwr).height), new Vector2(0, 0));
            }
        }

    }
}
