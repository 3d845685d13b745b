using System.IO;
using System.Text.Json;

/// <summary>
/// Keeps users on disk, one JSON file per user id under AppConstants.USER_DATA_PATH, and reads
/// values out of the server's "Key:value|Key:value" replies.
/// </summary>
public static class UserDataController
{
    /// <summary>
    /// The user kept for that id, or a new one (with the tutorial on) when none is kept.
    /// </summary>
    public static User CreateUser(int id)
    {
        string path = GetUserFilePath(id);
        if (File.Exists(path))
        {
            return JsonSerializer.Deserialize<User>(File.ReadAllText(path));
        }

        return new User(id);
    }

    /// <summary>
    /// Writes the current user with every field, so tutorial, reset and watching state survive a
    /// restart.
    /// </summary>
    public static void SaveUser()
    {
        User user = AppManager.Instance.userController.currentUser;
        Directory.CreateDirectory(AppConstants.USER_DATA_PATH);
        File.WriteAllText(GetUserFilePath(user.ID), JsonSerializer.Serialize(user));
    }

    /// <summary>
    /// Returns the text after the first occurrence of key, up to the next '|' or the end. If key is
    /// absent, IndexOf gives -1 and the text starts key.Length - 1 characters in (so "No existen
    /// Registros" read with "NumFollow:" gives "n Registros").
    /// </summary>
    public static string Parse(string data, string key)
    {
        string value = data.Substring(data.IndexOf(key) + key.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

    private static string GetUserFilePath(int id)
    {
        return AppConstants.USER_DATA_PATH + id + ".json";
    }
}
