/*
 * Profile screen view that writes counts, name and images into its widgets. It keeps the banner
 * black until ShowBanner fades it to white.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProfileMenuView : UIBaseView
{
    public GameObject goFollowing;
    public Button btnVideo;
    public Button btnSearch;
    public Button btnRecord;
    public Button btnMenu;
    public Button btnUser;
    public Button btnPost;
    public Button btnFollowers;
    public Button btnFollowing;
    public Button btnEditProfile;
    public Button btnFollow;
    public Button btnLogout;
    public Text txtPost;
    public Text txtFollowers;
    public Text txtFollowing;
    public Text txtUsername;
    public Image imgUserProfilePic;
    public Image imgUserBackground;
    public Image imgUserBanner;
    public RectTransform rectVideoContent;
    public FollowView followView;
    public EditProfileView editProfileView;

    public override void Init()
    {
        base.Init();
        // A zero-duration color tween sets the banner to black at once.
        imgUserBanner.DOColor(Color.black, 0f);
        SetImageProfile(null);
        SetImageBackground(null);
    }

    public override void Clean()
    {
        base.Clean();
        // Clean resets only the banner color, and leaves the texts and images as they are.
        imgUserBanner.DOColor(Color.black, 0f);
    }

    public void SetFollowers(int followersCount)
    {
        // Writes the count as plain digits, for example 42 becomes "42".
        txtFollowers.text = string.Format("{0}", followersCount);
    }

    public void SetFollowing(int followingCount)
    {
        txtFollowing.text = string.Format("{0}", followingCount);
    }

    public void SetPost(int postCount)
    {
        txtPost.text = string.Format("{0}", postCount);
    }

    public void SetName(string name)
    {
        txtUsername.text = name;
    }

    public void ShowBanner()
    {
        // Fades the banner from its current color to white over 0.2 s.
        imgUserBanner.DOColor(Color.white, 0.2f);
    }

    public void SetImageProfile(Sprite sprite, float w = 0f, float h = 0f)
    {
        imgUserProfilePic.sprite = sprite;
        // The aspect ratio changes only when both sizes are non-zero, for example 1080 by 1920
        // gives 0.5625. Passing a null sprite with the default sizes keeps the previous ratio.
        if (w != 0f && h != 0f)
            imgUserProfilePic.GetComponent<AspectRatioFitter>().aspectRatio = w / h;
    }

    public void SetImageBackground(Sprite sprite, float w = 0f, float h = 0f)
    {
        imgUserBackground.sprite = sprite;
        if (w != 0f && h != 0f)
            imgUserBackground.GetComponent<AspectRatioFitter>().aspectRatio = w / h;
    }
}
