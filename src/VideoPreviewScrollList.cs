using UnityEngine;
using UnityEngine.SceneManagement;

public class VideoPreviewScrollList : MonoBehaviour
{
    /// <summary>
    /// Hands the video to the comments scene through PlayerPrefs, as ProfileManager.OnPressWithVideo
    /// does, with Back_Route leading back to the profile.
    /// </summary>
    public void GoToVideo(string thumbnail, string route, string videoId, string votes)
    {
        PlayerPrefs.SetString("Video_Preview", route);
        PlayerPrefs.SetString("Video_Id", videoId);
        PlayerPrefs.SetString("Video_Thumbnail", thumbnail);
        PlayerPrefs.SetString("Votes", votes);

        PlayerPrefs.SetString("Back_Route", "Profile");
        SceneManager.LoadScene("VideoCommentsPreview");
    }
}
