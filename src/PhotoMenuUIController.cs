/*
 * Runs the photo screen that sets either the profile or the background picture, as chosen by
 * appManager.profileImageType. Entering the screen starts a coroutine that opens the front camera
 * on a RawImage. Once a flag is set, OnUpdate re-applies the stream's rotation, mirroring and
 * scale every frame. Taking a photo captures the whole screen, saves it through NativeGallery and
 * asks in a popup whether to upload, while picking a gallery image uploads it at once. Both routes
 * end in UploadFile, which posts the image and user id, updates the picture URL on success, saves
 * the user and returns to the previous state.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PhotoMenuUIController : UIBaseController
{
    private PhotoMenuView photoView;

    /// <summary>
    /// Only the z component is overwritten, with the negated stream rotation, and the 180 degree y
    /// turn is kept.
    /// </summary>
    private Vector3 rotationVector = new Vector3(0f, 180f, 0f);

    private Rect defaultRect = new Rect(0f, 0f, 1f, 1);
    private Rect fixedRect = new Rect(0f, 1f, 1f, -1f);
    private float videoSize = 1f;

    /// <summary>
    /// Gates UpdateCamera and is set only after the stream reports real dimensions. It is cleared
    /// on exit and while a photo awaits the upload popup.
    /// </summary>
    private bool isCameraAvailable;
    private WebCamTexture frontCameraTexture;

    private User currentUser;

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();

        photoView = baseView as PhotoMenuView;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        UpdateCamera();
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
        photoView.Clean();

        // The flag is cleared before the texture is stopped and dropped, so UpdateCamera stops
        // reading frontCameraTexture.
        isCameraAvailable = false;

        if (frontCameraTexture != null)
        {
            frontCameraTexture.Stop();
            frontCameraTexture = null;
        }
    }

    public override void Initialize()
    {
        currentUser = appManager.userController.currentUser;

        photoView.Init();
        StartCoroutine(InitializeCamera());
    }

    private void AddListener()
    {
        photoView.btnBack.onClick.AddListener(OnClickBack);
        photoView.btnTakePhoto.onClick.AddListener(OnClickTakePhoto);
        photoView.btnGallery.onClick.AddListener(OnClickOpenGallery);
    }

    private void RemoveListener()
    {
        photoView.btnBack.onClick.RemoveListener(OnClickBack);
        photoView.btnTakePhoto.onClick.RemoveListener(OnClickTakePhoto);
        photoView.btnGallery.onClick.RemoveListener(OnClickOpenGallery);
    }

    private void OnClickBack()
    {
        // The screen returns to whatever state opened it, and every upload path also ends here.
        ShowNextState(appManager.previousState);
    }

    private void OnClickTakePhoto()
    {
        // A second capture is ignored while the cropper is open.
        if (ImageCropper.Instance.IsOpen)
        {
            return;
        }

        StartCoroutine(TakePhotoCoroutine());
    }

    private void OnClickOpenGallery()
    {
        OpenImageGallery();
    }

    private void UpdateCamera()
    {
        if (!isCameraAvailable) return;

        rotationVector.z = -frontCameraTexture.videoRotationAngle;

        photoView.rawPhotoImage.rectTransform.localEulerAngles = rotationVector;

        // Scale follows height over width, so a 640x480 stream gives 0.75. A vertically mirrored
        // stream flips y, giving (0.75, -0.75, 0.75).
        float videoRatio = frontCameraTexture.height / (float)frontCameraTexture.width;
        float yScale = frontCameraTexture.videoVerticallyMirrored ? -videoSize : videoSize;
        photoView.rawPhotoImage.rectTransform.localScale = new Vector3(videoSize, yScale, videoSize) * videoRatio;

        photoView.rawPhotoImage.uvRect = defaultRect;
    }

    private IEnumerator InitializeCamera()
    {
        WebCamDevice[] cameraDevices = WebCamTexture.devices;

        if (cameraDevices.Length == 0)
        {
            isCameraAvailable = false;
        }

        // Select the front camera
        for (int i = 0; i < cameraDevices.Length; i++)
        {
            if (cameraDevices[i].isFrontFacing)
            {
                frontCameraTexture = new WebCamTexture(cameraDevices[i].name, Screen.width, Screen.height);
            }
        }

        // With no front camera the coroutine ends, the flag stays false, and the preview never
        // updates.
        if (frontCameraTexture == null)
        {
            yield break;
        }

        // Start the camera stream
        frontCameraTexture.Play();

        // Set the camera stream as the texture of the RawImage UI element
        photoView.rawPhotoImage.texture = frontCameraTexture;

        // Wait until the camera can start rendering
        yield return new WaitUntil(() => frontCameraTexture.width != 16 && frontCameraTexture.height != 16);

        // Display the camera stream on the RawImage
        photoView.rawPhotoImage.texture = frontCameraTexture;

        // Set the aspect ratio of the RawImage (to prevent squishing)
        photoView.arfRawImagePhoto.aspectRatio = frontCameraTexture.width / (float)frontCameraTexture.height; // Set the aspect ratio

        // Rotate and scale the RawImage to correctly render the video stream from the frontal camera. 
        // This depends on the device, as some manufactures have different video stream rendering approaches.

        rotationVector.z = -frontCameraTexture.videoRotationAngle; // Save the video rotation angle
        photoView.rawPhotoImage.rectTransform.localEulerAngles = rotationVector; // Rotate the UI element containing the video

        float videoRatio = frontCameraTexture.height / (float)frontCameraTexture.width; // Save the video aspect ratio
        float yScale = frontCameraTexture.videoVerticallyMirrored ? -videoSize : videoSize; // Find if video is mirrored or not
        photoView.rawPhotoImage.rectTransform.localScale = new Vector3(videoSize, yScale, videoSize) * videoRatio; // Invert the scale of the video if it's upside down, and apply to UI

        photoView.rawPhotoImage.uvRect = defaultRect;

        // Set last so that per-frame updates start only with valid dimensions.
        isCameraAvailable = true;
    }

    private void TakePhoto()
    {
        isCameraAvailable = false;
        StartCoroutine(TakePhotoCoroutine());
    }

    IEnumerator TakePhotoCoroutine()
    {
        string serverUrl;
        string path = AppConstants.DATA_PATH + "/NGallery/";
        // The choice of profile or background fixes both the file name and the upload URL below.
        string imageFileName = (appManager.profileImageType == ProfileImageType.PROFILE ? "ImgProfile" : "ImgBackground");
        string fileName = imageFileName + AppConstants.IMG_EXTENTION_PNG;

        string filePath = path + fileName;

        // Wait until the end of the frame to take the photo
        yield return new WaitForEndOfFrame();

        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        // An older photo of the same name is removed first, and the upload later reads from this
        // same path.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        NativeGallery.SaveImageToGallery(texture, "GalleryTest", fileName, null);

        if (appManager.profileImageType == ProfileImageType.PROFILE)
        {
            serverUrl = AppConstants.APP_UPLOAD_PROFILE_IMAGE_URL;
        }
        else
        {
            serverUrl = AppConstants.APP_UPLOAD_BACKGROUND_IMAGE_URL;
        }

        // Wait until the photo is saved
        yield return new WaitForSeconds(1f);

        // The texture is released only after the one second wait that follows the gallery save.
        Destroy(texture);

        PopupController.ShowPopup(TextConstants.POPUP_UPLOAD_PHOTO,
            TextConstants.POPUP_UPLOAD_PHOTO_DESC,
            "UPLOAD",
            "CANCEL", true, true, true,
            () =>
            {
                StartCoroutine(UploadFile(filePath, serverUrl));
            },
            () =>
            {
                // Cancelling turns the per-frame camera update back on.
                isCameraAvailable = true;
            });
    }

    IEnumerator UploadFile(string localFileName, string uploadURL)
    {
        appManager.loaderUIController.ShowLoader(true, "Uploading");

        // Both cached copies of the user's profile and background images are deleted, whichever
        // type is being uploaded.
        string path = AppConstants.USER_DATA_PATH + currentUser.ID.ToString() + "/";
        string profilePhotoName = currentUser.UserName + "Profile";
        string fileProfilePath = path + profilePhotoName + AppConstants.IMG_EXTENTION_PNG;

        string backgroundPhotoName = currentUser.UserName + "Background";
        string fileBackgroundPath = path + backgroundPhotoName + AppConstants.IMG_EXTENTION_PNG;

        if (File.Exists(fileProfilePath))
        {
            File.Delete(fileProfilePath);
        }

        if (File.Exists(fileBackgroundPath))
        {
            File.Delete(fileBackgroundPath);
        }

        // A photo file that is not there fails the upload like a refused one.
        if (!File.Exists(localFileName))
        {
            photoView.ShowNotification(false);
            appManager.loaderUIController.ShowLoader(false);
            OnClickBack();
            yield break;
        }

        byte[] filedata = File.ReadAllBytes(localFileName);

        WWWForm form = new WWWForm();

        // The local path is sent as the form file name, and the user id travels beside it.
        form.AddBinaryData("picturePost", filedata, localFileName, "image/jpg");
        form.AddField("iduserPost", currentUser.ID);

        WWW upload = new WWW(uploadURL, form);

        yield return upload;

        // Only this exact response text counts as success. Any other reply shows the failure
        // notification.
        if (upload.text == "se guardo1")
        {
            if (appManager.profileImageType == ProfileImageType.PROFILE)
            {
                // The new picture URL is built from the server resources root and the user id,
                // with a fixed file name for each type.
                currentUser.UserProfilePicture = AppConstants.APP_SERVER_RESOURCES_URL + currentUser.ID.ToString() + "/images/profile/profile.jpg";

                yield return new WaitForSeconds(1f);
            }
            else
            {
                currentUser.UserBackgroungPicture = AppConstants.APP_SERVER_RESOURCES_URL + currentUser.ID.ToString() + "/images/background/background.jpg";

                yield return new WaitForSeconds(1f);
            }

            photoView.ShowNotification(true);
        }
        else
        {
            photoView.ShowNotification(false);
        }

        appManager.loaderUIController.ShowLoader(false);

        // The user is saved and the screen returns to the previous state after success and after
        // failure alike.
        UserDataController.SaveUser();

        OnClickBack();
    }

    private void OpenImageGallery()
    {
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
            // A null path, as when no image is chosen, uploads nothing.
            if (path != null)
            {
                string serverUrl;

                if (appManager.profileImageType == ProfileImageType.PROFILE)
                {
                    serverUrl = AppConstants.APP_UPLOAD_PROFILE_IMAGE_URL;
                }
                else
                {
                    serverUrl = AppConstants.APP_UPLOAD_BACKGROUND_IMAGE_URL;
                }

                StartCoroutine(UploadFile(path, serverUrl));
            }
        }, "Select a JPG image", "image/jpg");

        // The returned permission is only logged, and the upload still runs only from the
        // callback.
        Debug.Log("Permission result: " + permission);
    }
}
