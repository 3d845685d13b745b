using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The signed-in user and what the screens hand on to each other: the visited and followed ids,
/// the chosen video, the event videos by position and the ids already voted on.
/// </summary>
public class UserController
{
    #region Variables

    public User currentUser { get; private set; }
    public UserVideo currentVideo { get; private set; }
    public string visitorID { get; private set; }
    public string followID { get; private set; }

    public Dictionary<int, UserVideo> userEventVideos { get; } = new Dictionary<int, UserVideo>();
    public List<string> votedIDs { get; } = new List<string>();

    private User userVisitor;

    /// <summary>
    /// LoginMenuUIController keeps the id under "USERID"; logging out sets it to -1.
    /// </summary>
    public bool hasCurrentlySignedIn => PlayerPrefs.HasKey("USERID") && PlayerPrefs.GetInt("USERID") != -1;

    #endregion

    public UserController()
    {
        // The user kept from an earlier run is restored, so a signed-in start skips the login.
        if (hasCurrentlySignedIn)
        {
            currentUser = UserDataController.CreateUser(PlayerPrefs.GetInt("USERID"));
        }
    }

    #region Functions
    /// <summary>
    /// The voted ids are the current user's, so a new current user starts without the previous
    /// one's; loading reads them back from the user's VideoIDList.
    /// </summary>
    public void SetCurrentUser(User user)
    {
        currentUser = user;
        votedIDs.Clear();
    }

    public void SetUserVisitor(User user)
    {
        userVisitor = user;
    }

    public void SetVisitorID(string id)
    {
        visitorID = id;
    }

    public void SetFollowID(string id)
    {
        followID = id;
    }

    public void SetCurrentUserVideo(UserVideo userVideo)
    {
        currentVideo = userVideo;
    }

    public void AddToUserEventVideo(int index, UserVideo userVideo)
    {
        userEventVideos[index] = userVideo;
    }

    /// <summary>
    /// Null when no video is kept at that index.
    /// </summary>
    public UserVideo GetUserEventVideo(int index)
    {
        userEventVideos.TryGetValue(index, out UserVideo userVideo);
        return userVideo;
    }

    public void ClearUserEventVideos()
    {
        userEventVideos.Clear();
    }

    public void AddToVotedIDs(string id)
    {
        votedIDs.Add(id);
    }

    /// <summary>
    /// The voted ids as one comma-separated text, the form kept in User.VideoIDList.
    /// </summary>
    public string GetVoteIDs()
    {
        return string.Join(",", votedIDs);
    }

    public void ClearVotedIDs()
    {
        votedIDs.Clear();
    }
    #endregion
}
