/// <summary>
/// A user as the app keeps it. VideoIDList holds the voted video ids as UserController.GetVoteIDs
/// gives them (comma separated).
/// </summary>
public class User
{
    public int ID { get; }

    public string UserName { get; set; }
    public string UserAge { get; set; }
    public string UserProfilePicture { get; set; }
    public string UserBackgroungPicture { get; set; }
    public string UserBiography { get; set; }
    public string UserFollowers { get; set; }
    public string UserFollowing { get; set; }
    public string UserPost { get; set; }

    public string LastVideoID { get; set; }
    public string LastVideoDate { get; set; }
    public string VideoIDList { get; set; }

    public bool ShowTutorial { get; set; }
    public bool IsResetVideo { get; set; }

    public User(int id)
    {
        ID = id;
        // A user seen for the first time gets the tutorial.
        ShowTutorial = true;
    }
}
