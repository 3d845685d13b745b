/// <summary>
/// A video as screens pass it on: poster, clip URL, thumbnail, votes and state as text, plus float
/// Score and Total.
/// </summary>
public class UserVideo
{
    public string UserID { get; set; }
    public string VideoID { get; set; }
    public string URL { get; set; }
    public string UserProfilePicture { get; set; }
    public string Thumbnail { get; set; }
    public string Votes { get; set; }
    public string UserName { get; set; }
    public string State { get; set; }

    public float Score { get; set; }
    public float Total { get; set; }
}
