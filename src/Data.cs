using System.Collections.Generic;

public static class Data
{
    public static string Parse(string data, string key)
    {
        return UserDataController.Parse(data, key);
    }

    /// <summary>
    /// Adds to votedIDs every id kept in the comma-separated list that it does not hold yet.
    /// </summary>
    public static void ParseVideoIDs(List<string> votedIDs, string videoIDList)
    {
        if (string.IsNullOrEmpty(videoIDList))
        {
            return;
        }

        foreach (string id in videoIDList.Split(','))
        {
            if (id.Length > 0 && !votedIDs.Contains(id))
            {
                votedIDs.Add(id);
            }
        }
    }
}
