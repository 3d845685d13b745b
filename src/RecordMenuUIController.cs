/*
 * Runs a front-camera recorder screen: it asks for camera and microphone permission, starts a
 * preview, and records a video with microphone audio into an MP4 file. The record button starts a
 * countdown coroutine, which turns on recording, creates the recorder and microphone, and starts a
 * progress coroutine. The progress coroutine drives the fill image that OnUpdate reads to allow a
 * stop and to auto-stop. While recording is on, OnUpdate sends each new camera frame and
 * OnSampleBuffer sends audio, both stamped by one shared clock. When the recorder is disposed,
 * OnRecording renames the file, stores its path and opens the upload view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using NatMic;
using NatCorder;
using NatCorder.Clocks;
using System.IO;

/// <summary>
/// Passes itself to the microphone as the audio processor, so the audio device delivers its samples
/// to OnSampleBuffer.
/// </summary>
public class RecordMenuUIController : UIBaseController, IAudioProcessor
{
	#region Properties
	
	private RecordMenuUIView recordView;
    private WebCamTexture _webcamTexture;
    public WebCamTexture webcamTexture
    {
        get { return _webcamTexture; }
    }

    private MP4Recorder videoRecorder;
	private IClock clock;
    /// <summary>
    /// Gates the second press of the record button. It starts true, so the first press can begin a
    /// countdown, and it stays false during recording until the fill reaches half.
    /// </summary>
    private bool isRecordingInMinimumLength = true;
    /// <summary>
    /// Recording length in seconds that maps to a full fill; 60 seconds gives a fill of 0.25 after
    /// 15 seconds.
    /// </summary>
    private float MaxRecordingTime = 60;

    /// <summary>
    /// Reused frame buffer sized by the first GetPixels32 call in StartRecording, so each frame in
    /// OnUpdate fills it in place.
    /// </summary>
    private Color32[] pixelBuffer;

    private IAudioDevice audioDevice;

    /// <summary>
    /// The y rotation of 180 flips the preview around its vertical axis; only z is rewritten from
    /// the camera's rotation angle.
    /// </summary>
    private Vector3 rotationVector = new Vector3(0f, 180f, 0f);
    private Rect defaultRect = new Rect(0, 0, 1, 1);
    private Rect fixedRect = new Rect(0, 1, 1, -1);
    /// <summary>
    /// Base scale factor for the preview, multiplied by the height-to-width ratio; its sign on y is
    /// flipped for vertically mirrored cameras.
    /// </summary>
    private float videoSize = 1;
    /// <summary>
    /// Seconds between countdown steps; four steps give about 4 seconds before recording starts.
    /// </summary>
    private float timeDelay = 1;
    /// <summary>
    /// startCountDown blocks both buttons during the countdown, startRecording drives OnUpdate and
    /// the progress loop, and pressedRecord tells whether the next press stops or starts.
    /// </summary>
    private bool startRecording, startCountDown, pressedRecord;
    #endregion

    #region UIController

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        recordView = (RecordMenuUIView)baseView;
        // The preview stays hidden until OnEnter shows it.
        recordView.rawImgPreview.gameObject.SetActive(false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (startRecording)
        {
            // Negating the camera's rotation angle turns the image upright, for example -90
            // degrees for a camera that reports 90.
            rotationVector.z = -webcamTexture.videoRotationAngle;
            recordView.rawImgPreview.rectTransform.localEulerAngles = rotationVector;
            // For a 1280 by 720 camera the ratio is 0.5625, so with videoSize 1 the scale becomes
            // (0.5625, ±0.5625, 0.5625).
            float videoRatio = (float)webcamTexture.height / webcamTexture.width;
            float Yscale = webcamTexture.videoVerticallyMirrored ? -videoSize : videoSize;
            recordView.rawImgPreview.rectTransform.localScale = new Vector3(videoSize, Yscale, videoSize) * videoRatio;
            recordView.rawImgPreview.uvRect = defaultRect;
            // Commit the video frame
            if (videoRecorder != null && _webcamTexture.didUpdateThisFrame)
            {
                // Both the frame and the audio samples use clock.Timestamp, so they share one
                // timeline in the file.
                _webcamTexture.GetPixels32(pixelBuffer);
                videoRecorder.CommitFrame<Color32>(pixelBuffer, clock.Timestamp);
            }

            // Stopping by hand needs at least half of MaxRecordingTime, 30 seconds at 60, because
            // OnClickRecord refuses presses while this is false.
            if (recordView.imgRecordFill.fillAmount >= 0.5f)
            {
                isRecordingInMinimumLength = true;
            }
            else
            {
                isRecordingInMinimumLength = false;
            }

            // Stops just short of a full fill, at about 59.4 seconds, because the progress
            // coroutine exits before writing a value of 1.
            if (recordView.imgRecordFill.fillAmount >= 0.99f)
            {
                StopRecording();
            }
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        recordView.rawImgPreview.gameObject.SetActive(true);
        Initialize();
        AddListener();
    }

    public override void OnExit()
    {
        base.OnExit();
        RemoveListener();
        recordView.Clean();
        // The texture is stopped and dropped, and InitializeCoroutine creates a new one on the
        // next entry.
        if (_webcamTexture != null)
        {
            _webcamTexture.Stop();
            _webcamTexture = null;
        }
        recordView.rawImgPreview.gameObject.SetActive(false);
    }

    public override void Initialize()
    {
        //Asks for permission during the execution of your game.
        if (Permission.HasUserAuthorizedPermission(Permission.Camera))
        {
            Debug.Log("Has Camera Permission");
            //You're good to go.
        }
        else
        {
            //"android.permission.CAMERA" equals to Permission.Camera
            Permission.RequestUserPermission(Permission.Camera);
        }

        if (Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
        {
            Debug.Log("Has Permission");
            //You're good to go.
        }
        else
        {
            //"android.permission.RECORD_AUDIO" equals to Permission.Microphone
            Permission.RequestUserPermission("android.permission.RECORD_AUDIO");
        }

        recordView.Init();
        recordView.uploadVideoView.ResetView();
        // Permission requests do not block, so InitializeCoroutine waits for the camera grant
        // before it starts the camera.
        StartCoroutine(InitializeCoroutine());
    }

	#endregion

	#region Methods

	private void AddListener()
	{
		recordView.btnRecord.onClick.AddListener(OnClickRecord);
		recordView.btnBack.onClick.AddListener(OnClickBack);
        recordView.uploadVideoView.btnBackUpload.onClick.AddListener(OnClickBackUpload);
        recordView.uploadVideoView.AddListener();
    }

	private void RemoveListener()
	{
		recordView.btnRecord.onClick.RemoveListener(OnClickRecord);
		recordView.btnBack.onClick.RemoveListener(OnClickBack);
        recordView.uploadVideoView.btnBackUpload.onClick.RemoveListener(OnClickBackUpload);
        recordView.uploadVideoView.RemoveListener();
    }

    private void OnClickBack()
    {
        // Leaving mid-recording or mid-countdown is refused so the recorder and microphone are never
        // left running.
        if(startRecording || startCountDown)
        {
            return;
        }
		// The flags are cleared only on an allowed exit, so a later entry starts idle.
		ShowNextState(appManager.previousState);
        pressedRecord = false;
        startRecording = false;
    }

    private void OnClickBackUpload()
    {
        recordView.uploadVideoView.ShowUpload(false);
        pressedRecord = false;
        startRecording = false;
        // The camera was stopped in OnRecording when the file was finished, so going back to
        // recording must restart it.
        _webcamTexture.Play();
    }

    private void OnClickRecord()
    {
        if(startCountDown || !isRecordingInMinimumLength)
        {
            return;
        }

        // The second press stops and finalizes the file; the first press only starts the
        // countdown, and recording begins after it.
        if (pressedRecord)
        {
            pressedRecord = false;
            StopRecording();
            recordView.Play(true);           
        }
        else
        {
            pressedRecord = true;
            StartCoroutine(StartCountdownCoroutine());
            recordView.Play(false); 
        }
    }

    public void StartRecording()
    {
        // Start recording
        clock = new RealtimeClock();

        // Start recording
        int recordingSampleRate = 44100;
        int recordingChannelCount = 1;
        int recordingBitRate = 1477440; // about 1.477 Mbps

        // The recorder takes the camera's live size, which InitializeCoroutine has waited for, so
        // frames from GetPixels32 match it.
        int recordingWidth = webcamTexture.width;
        int recordingHeight = webcamTexture.height;

        // Create a video recorder
        videoRecorder = new MP4Recorder(
            recordingWidth,
            recordingHeight,
            30f,
            recordingSampleRate,
            recordingChannelCount,
            OnRecording,
            recordingBitRate
        );

        pixelBuffer = _webcamTexture.GetPixels32();

        // Takes the first microphone the library reports; the device then calls OnSampleBuffer on
        // this object.
        audioDevice = AudioDevice.GetDevices()[0];
        audioDevice.StartRecording(recordingSampleRate, recordingChannelCount, this);
    }

    public void StopRecording()
    {
        // Stop the recording coroutine
        startRecording = false;
        // Stop the microphone
        if (audioDevice != null && audioDevice.IsRecording) audioDevice.StopRecording();
        // Finish writing
        if(videoRecorder!=null)videoRecorder.Dispose();
        // Disposing the recorder finishes the file and leads to the OnRecording callback.
        videoRecorder = null;
        pixelBuffer = null;
        recordView.imgRecordFill.fillAmount = 0f;
    }

    #endregion

    #region Coroutine
    private IEnumerator InitializeCoroutine()
    {
        recordView.rawImgPreview.gameObject.SetActive(true);
        // When several cameras are front-facing, the last one listed is used; if none are, no
        // texture is created here.
        foreach (WebCamDevice device in WebCamTexture.devices)
        {
            if (device.isFrontFacing)
            {
                _webcamTexture = new WebCamTexture(device.name, Screen.width, Screen.height, 30);
            }
        }

        // The camera starts once the user has granted it.
        yield return new WaitUntil(() => Permission.HasUserAuthorizedPermission(Permission.Camera));
        _webcamTexture.Play();


        // Waits until both sizes move off 16, so the aspect ratio and the later recorder size come
        // from real camera dimensions.
        yield return new WaitUntil(() => _webcamTexture.width != 16 && _webcamTexture.height != 16);

        recordView.rawImgPreview.texture = webcamTexture;

        // The aspect ratio fitter uses width over height, while the scale below uses the inverse
        // ratio.
        recordView.arfPreview.aspectRatio = (float)webcamTexture.width / webcamTexture.height;
        float videoRatio = (float)webcamTexture.height / webcamTexture.width;
        float scaleY = webcamTexture.videoVerticallyMirrored ? -videoSize : videoSize;
        recordView.rawImgPreview.rectTransform.localScale = new Vector3(videoSize, scaleY, videoSize) * videoRatio;
        rotationVector.z = -webcamTexture.videoRotationAngle;
        recordView.rawImgPreview.rectTransform.localEulerAngles = rotationVector;
        recordView.rawImgPreview.uvRect = defaultRect;
    }

    private IEnumerator StartCountdownCoroutine()
    {
        startCountDown = true;
        recordView.ShowCountDown(3);
        // Each of the four steps shows a number and waits timeDelay, so the countdown shows 3, 2,
        // 1, 0.
        yield return new WaitForSeconds(timeDelay);
        recordView.ShowCountDown(2);
        yield return new WaitForSeconds(timeDelay);
        recordView.ShowCountDown(1);
        yield return new WaitForSeconds(timeDelay);
        recordView.ShowCountDown(0);
        yield return new WaitForSeconds(timeDelay);

        // Start the recording coroutine
        startRecording = true;
        // startRecording is set before this call, so OnUpdate begins committing frames as soon as
        // the recorder exists.
        StartRecording();
        StartCoroutine(StartRecordingCoroutine());
        // startCountDown is cleared only after the end of the frame, so a press in the frame where
        // recording starts is still ignored.
        yield return new WaitForEndOfFrame();
        startCountDown = false;
    }

    private IEnumerator StartRecordingCoroutine()
    {
        float startTime = Time.time;
        float progress = 0;

        // The assignment inside the condition updates progress each frame; the loop ends when
        // StopRecording clears startRecording or a full MaxRecordingTime passes.
        while (startRecording && (progress = (Time.time - startTime)/MaxRecordingTime) < 1)
        {
            recordView.imgRecordFill.fillAmount = progress;
            yield return null;
        }
    }

    #endregion

    #region Private Methods

    // Called when we receive a frame from the microphone
    public void OnSampleBuffer(float[] sampleBuffer, int sampleRate, int channelCount, long timestamp)
    {
        // Write sample buffer
        videoRecorder.CommitSamples(sampleBuffer, clock.Timestamp); // use recorder clock's timestamp instead of parameter
    }

    // Called when the recording is finished and the video file is saved
    private void OnRecording(string path)
    {
        Debug.Log("Saved recording to: " + path);

        // AppConstants.VIDEO_VERSION is appended to the file name, so a path ending in rec.mp4
        // becomes recVERSION.mp4. Replace swaps every match of the name in the whole path string.
        string actualName = Path.GetFileNameWithoutExtension(path);
        string newName = actualName + AppConstants.VIDEO_VERSION;
        string newPath = path.Replace(actualName,newName);

        Common.Utils.RenameFile(path, newPath);

        PlayerPrefs.SetString("path_video", newPath);

        // Stopping the camera freezes the preview while the upload view is shown, until
        // OnClickBackUpload restarts it.
        _webcamTexture.Stop();
        recordView.uploadVideoView.ShowUpload(true);
    }
    #endregion
}
