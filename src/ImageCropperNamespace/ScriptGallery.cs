/*
 * Lets a user replace their profile or background picture, either by capturing the screen over a
 * live front-camera preview or by picking an image from the device gallery, and uploads it to a
 * server. Start binds the front camera to the webcam RawImage and prepares the waiting video.
 * Update then keeps the preview's aspect, mirroring and rotation in step with the camera every
 * frame. Both the capture path and the pick path choose the upload URL from the User_Picture
 * preference and end in UploadFileCo. On success, UploadFileCo stores the server image URL in
 * PlayerPrefs and loads the Profile scene. ChargePictureProfile and ChargePictureBackGround
 * download a stored URL into a per-user cache folder and reload it from disk as a sprite.
 */
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Collections;
using UnityEngine;
using System;
using System.IO;


namespace ImageCropperNamespace
{
    public class ScriptGallery : MonoBehaviour
    {

        public RawImage croppedImageHolder;

        public Text croppedImageSize;

        public Text upload_text;

        /// <summary>
        /// Set true only after a front-facing camera has started; Update skips all preview work
        /// while it is false, so it never reads frontCam before one exists.
        /// </summary>
        private bool camAvailable;
        private WebCamTexture frontCam;
        private Texture defaultBackground;
        public GameObject panel;
        public RawImage webcam;
        public AspectRatioFitter fit;
        public Image profileUsrImage;
        public Image profileBackGround;
        public UnityEngine.Video.VideoPlayer VideoWait;
        public RawImage rawimage;
        /// <summary>
        /// Switched on for the length of an upload and switched off again when the file read or the
        /// upload fails.
        /// </summary>
        public GameObject RawVideo;
        public GameObject Messtext;

        private string m_Path;
        private string newPath;
        private string newPathBack;

        /// <summary>
        /// Used when PlayerPrefs User_Picture is 1; the background URL is used for any other value,
        /// including the default 0 when the key is unset.
        /// </summary>
        private string pictureUpload_URL = "https://app.talent-portal.example/admin/uploadpicture";
        private string pictureUploadBack_URL = "https://app.talent-portal.example/admin/uploadpictureback";
        private UnityWebRequest uwr;

        public static string GetFileLocation(string relativePath) //Gets path
        {
            return "file://" + Path.Combine(Application.persistentDataPath, relativePath);
        }

        /// <summary>
        /// Scans every camera device and keeps the last front-facing one it finds, requested at
        /// screen resolution; with no front camera it returns early, leaving camAvailable false and
        /// never preparing the waiting video.
        /// </summary>
        void Start()
        {
            defaultBackground = webcam.texture;
            WebCamDevice[] devices = WebCamTexture.devices;

            if (devices.Length == 0)
            {
                camAvailable = false;
            }

            for (int i = 0; i < devices.Length; i++)
            {

                if (devices[i].isFrontFacing)
                {
                    frontCam = new WebCamTexture(devices[i].name, Screen.width, Screen.height);
                }

            }
            if (frontCam == null)
            {
                return;
            }

            frontCam.Play();
            webcam.texture = frontCam;

            camAvailable = true;
            StartCoroutine(PlayVideo());
        }

        /// <summary>
        /// Polls once per frame until the VideoPlayer is prepared, because its texture is only
        /// assigned after preparation; Play can start it afterwards.
        /// </summary>
        IEnumerator PlayVideo()
        {
            VideoWait.Prepare();


            while (!VideoWait.isPrepared)
            {
                yield return null;
            }

            rawimage.texture = VideoWait.texture;
        }

        public void Play()
        {
            VideoWait.Play();
        }

        void Update()
        {
            // Escape also fires for the Android back button; the scene loaded is whatever name was
            // last stored under Back_Route.
            if (Input.GetKeyDown(KeyCode.Escape))
            {

                SceneManager.LoadScene(PlayerPrefs.GetString("Back_Route"));

            }

            if (!camAvailable)
            {

                return;
            }

            // Keeps the fitter matching the camera's frame shape, e.g. 1280x720 gives 1.778.
            float ratio = (float)frontCam.width / frontCam.height;
            fit.aspectRatio = ratio;

            // Negates the Y scale when the camera delivers vertically mirrored frames, so the
            // preview stays upright at the fixed 2.2 zoom.
            float scaleY = frontCam.videoVerticallyMirrored ? -2.2f : 2.2f;
            webcam.rectTransform.localScale = new Vector3(2.2f, scaleY, 2.2f);

            // Counter-rotates by the reported rotation, e.g. 90 becomes -90 on Z, while the
            // 180-degree turn about Y flips the preview horizontally.
            int orient = -frontCam.videoRotationAngle;
            webcam.rectTransform.localEulerAngles = new Vector3(0, 180, orient);
        }

        public void takePicture()
        {
            // Ignored while the cropper is open, so a capture cannot start over it.
            if (ImageCropper.Instance.IsOpen)
                return;

            StartCoroutine(TakeScreenshotAndSave());

        }

        public void uploadPicture()
        {
            PickImage();
        }

        private IEnumerator TakeScreenshotAndSave()
        {
            var path = "/storage/emulated/0/DCIM/GalleryTest/" + "My img.png";
            panel.SetActive(false);

            // ReadPixels must run after the frame has finished rendering, and the wait also lets
            // the hidden panel drop out of the captured image.
            yield return new WaitForEndOfFrame();

            Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            ss.Apply();

            // Removes an earlier capture at the fixed path before the new one is saved.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            Debug.Log("Permission result: " + NativeGallery.SaveImageToGallery(ss, "GalleryTest", "My img.png", null));

            String Url;
            if (PlayerPrefs.GetInt("User_Picture") == 1)
            {
                Url = pictureUpload_URL;
            }
            else
            {
                Url = pictureUploadBack_URL;
            }
            // The panel stays hidden for one second after the save before it is restored and the
            // texture freed; the upload then reads the file at path, not the in-memory texture.
            yield return new WaitForSeconds(1);
            panel.SetActive(true);
            Destroy(ss);

            StartCoroutine(UploadFileCo(path, Url));

        }


        /// <summary>
        /// Show the native image picker dialog then upload the picked image
        /// </summary>
        private void PickImage()
        {
            // The null check skips the upload when no path comes back; otherwise the same
            // User_Picture rule as the capture path picks the profile or background URL.
            NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
            {
                Debug.Log("Image path: " + path);
                if (path != null)
                {

                    String Url;
                    if (PlayerPrefs.GetInt("User_Picture") == 1)
                    {
                        Url = pictureUpload_URL;
                    }
                    else
                    {
                        Url = pictureUploadBack_URL;
                    }

                    StartCoroutine(UploadFileCo(path, Url));

                }
            }, "Select a JPG image", "image/jpg");

            Debug.Log("Permission result: " + permission);
        }

        private void PickVideo()
        {
            NativeGallery.Permission permission = NativeGallery.GetVideoFromGallery((path) =>
            {
                Debug.Log("Video path: " + path);
                if (path != null)
                {
                    // Play the selected video
                    Handheld.PlayFullScreenMovie("file://" + path);
                }
            }, "Select a video", "video/*");

            Debug.Log("Permission result: " + permission);
        }

        /// <summary>
        /// Uploads one local image file and, only on the exact success reply, records the server
        /// image URL for the selected slot.
        /// </summary>
        IEnumerator UploadFileCo(string localFileName, string uploadURL)
        {
            String userRoute = PlayerPrefs.GetString("User_Name") + "'s profile";

            string folderPath = Path.Combine(Application.persistentDataPath, userRoute);

            String file = "profile.png";

            string fullPath = Path.Combine(folderPath, file);

            String fileBackground = "background.png";

            string fullPathBackground = Path.Combine(folderPath, fileBackground);


            // The folder is created first because File.Delete does not fail on a missing file but
            // does throw when its directory is missing; both cached images are cleared whichever
            // slot is uploaded.
            Directory.CreateDirectory(folderPath);
            File.Delete(fullPath);
            File.Delete(fullPathBackground);

            RawVideo.SetActive(true);



            WWW localFile = new WWW("file:///" + localFileName);
            yield return localFile;
            if (localFile.error == null)
                Debug.Log("Loaded file successfully");
            else
            {
                Debug.Log("Open file error: " + localFile.error);
                RawVideo.SetActive(false);
                upload_text.text = "Existio un error" + localFile.error;
                yield break; // stop the coroutine here
            }

            WWWForm postForm = new WWWForm();
            // The server receives the bytes under picturePost, labelled with the local file name,
            // plus the user id under iduserPost.
            postForm.AddBinaryData("picturePost", localFile.bytes, localFileName, "image/jpg");
            postForm.AddField("iduserPost", PlayerPrefs.GetInt("User_ID"));
            WWW upload = new WWW(uploadURL, postForm);
            yield return upload;
            // Only this exact reply text counts as success; any other text, including an empty
            // reply after a network error, is shown to the user as the error.
            if (upload.text == "se guardo1")
            {

                if (PlayerPrefs.GetInt("User_Picture") == 1)
                {
                    Messtext.SetActive(false);
                    upload_text.text = " Your Profile Image Updated Successfully";
                    // The stored URL is built from User_ID in one layout for both slots, ending in
                    // profile.jpg or background.jpg; the Profile scene loads after a one-second
                    // pause so the message can be read.
                    newPath = "https://app.talent-portal.example/web/resources/" + PlayerPrefs.GetInt("User_ID") + "/images/profile/profile.jpg";

                    PlayerPrefs.SetString("User_Profile_Picture", newPath);
                    yield return new WaitForSeconds(1);
                    SceneManager.LoadScene("Profile");
                }
                else
                {
                    Messtext.SetActive(false);
                    upload_text.text = " Your Background Image Updated Successfully";
                    newPathBack = "https://app.talent-portal.example/web/resources/" + PlayerPrefs.GetInt("User_ID") + "/images/background/background.jpg";

                    Debug.Log("url back: " + newPathBack);

                    PlayerPrefs.SetString("User_Background_Picture", newPathBack);
                    yield return new WaitForSeconds(1);
                    SceneManager.LoadScene("Profile");

                }

            }
            else

            {
                RawVideo.SetActive(false);
                upload_text.text = "Existio un error" + upload.text;
                Debug.Log("Error during upload: " + upload.error);
            }
        }

        /// <summary>
        /// Downloads the image at the stored profile URL and overwrites profile.png in the user's
        /// cache folder. It then reloads that file as a sprite with a bottom-left pivot and returns
        /// to Profile after three seconds.
        /// </summary>
        IEnumerator ChargePictureProfile()
        {
            WWW www = new WWW(PlayerPrefs.GetString("User_Profile_Picture"));

            yield return www;
            String userRoute = PlayerPrefs.GetString("User_Name") + "'s profile";

            string folderPath = Path.Combine(Application.persistentDataPath, userRoute);
            Debug.Log("Download edit profile image");
            String file = "profile.png";

            string fullPath = Path.Combine(folderPath, file);

            File.Delete(fullPath);
            File.WriteAllBytes(fullPath, www.bytes);
            string url = userRoute + "\\" + "profile.png";
            Debug.Log(www.texture.width + "  *  " + www.texture.height);
            // The using block disposes the request; uwr is a shared field, so this coroutine and
            // ChargePictureBackGround reassign the same reference.
            using (uwr = UnityWebRequestTexture.GetTexture(GetFileLocation(url)))
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);

                }
                else
                {
                    profileUsrImage.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, DownloadHandlerTexture.GetContent(uwr).width, DownloadHandlerTexture.GetContent(uwr).height), new Vector2(0, 0));
                }
            }
            yield return new WaitForSeconds(3);
            SceneManager.LoadScene("Profile");
        }

        /// <summary>
        /// Follows the same sequence as ChargePictureProfile, using the background URL,
        /// background.png and the background Image.
        /// </summary>
        IEnumerator ChargePictureBackGround()
        {
            WWW www = new WWW(PlayerPrefs.GetString("User_Background_Picture"));

            yield return www;
            String userRoute = PlayerPrefs.GetString("User_Name") + "'s profile";

            string folderPath = Path.Combine(Application.persistentDataPath, userRoute);

            String file = "background.png";
            string fullPath = Path.Combine(folderPath, file);

            File.Delete(fullPath);
            File.WriteAllBytes(fullPath, www.bytes);
            Debug.Log("Download edit Background Image");
            string url = userRoute + "\\" + "background.png";
            Debug.Log(www.texture.width + "  *  " + www.texture.height);
            using (uwr = UnityWebRequestTexture.GetTexture(GetFileLocation(url)))
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);

                }
                else
                {
                    profileBackGround.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, DownloadHandlerTexture.GetContent(uwr).width, DownloadHandlerTexture.GetContent(uwr).height), new Vector2(0, 0));
                }
            }

            yield return new WaitForSeconds(3);
            SceneManager.LoadScene("Profile");
        }




        /// <summary>
        /// Uploads a fixed image file under Application.dataPath straight to the profile URL,
        /// bypassing the picker and the User_Picture choice.
        /// </summary>
        public void PickImage2()
        {

            m_Path = Application.dataPath;
            Debug.Log("dataPath : " + m_Path);

            m_Path = m_Path + "/bob.jpg";
            StartCoroutine(UploadFileCo(m_Path, pictureUpload_URL));

        }

    }
}
