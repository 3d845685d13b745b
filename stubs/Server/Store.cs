// Replacement for the app's backend: the store kept in memory (seeded from seed/seed.txt) and the text
// reply of every /admin endpoint, computed from it in the layouts that the app's callers parse.
using System.Globalization;
using System.Text.RegularExpressions;

namespace VideoContestServer;

public class User { public int Id; public string Name, Password, Email, Birthday, Picture, Background, Bio = ""; }

public class Video
{
    public int Id, Owner, Votes;
    public double Sum; // of the votes' scores
    public string Type, State, File, Thumbnail;
    public int Score => Votes == 0 ? 0 : (int)Math.Round(Sum / Votes);
}

public class Comment { public int Video, User; public string Text; }

public class Store
{
    public const string Host = "https://app.video-contest.example";
    const string None = "No existen Registros", NoPicture = "default/profile.png", NoBackground = "default/background.png";
    public readonly string Root; // the folder behind /web/resources/
    public readonly List<User> Users = new();
    public readonly List<(int Follower, int Followed)> Follows = new();
    public readonly List<Video> Videos = new();
    public readonly Dictionary<(int User, int Video), double> Scores = new();
    public readonly List<Comment> Comments = new();
    public string Banner;
    int nextVideo, uploads;

    public Store(string seedFolder, string root)
    {
        Root = Path.GetFullPath(root);
        void Place(string path, string placeholder = "blank.png")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            File.Copy(Path.Combine(seedFolder, placeholder), Full(path), true);
        }
        foreach (var f in File.ReadLines(Path.Combine(seedFolder, "seed.txt")).Select(l => l.Split('|')))
            switch (f[0])
            {
                case "user":
                    Users.Add(new User { Id = int.Parse(f[1]), Name = f[2], Password = f[3], Email = f[4], Birthday = f[5], Picture = f[6], Background = f[7], Bio = f[8] });
                    Place(f[6]); Place(f[7]);
                    break;
                case "follow": Follows.Add((int.Parse(f[1]), int.Parse(f[2]))); break;
                case "video":
                    Videos.Add(new Video { Id = int.Parse(f[1]), Owner = int.Parse(f[2]), Type = f[3], State = f[4], Votes = int.Parse(f[5]), Sum = int.Parse(f[5]) * double.Parse(f[6], CultureInfo.InvariantCulture), File = f[7], Thumbnail = f[8] });
                    Place(f[7], f[9]); Place(f[8]);
                    break;
                case "score": Scores[(int.Parse(f[1]), int.Parse(f[2]))] = double.Parse(f[3], CultureInfo.InvariantCulture); break;
                case "comment": Comments.Add(new Comment { Video = int.Parse(f[1]), User = int.Parse(f[2]), Text = f[3] }); break;
                case "banner": Banner = f[1]; Place(f[1]); break;
            }
        Place(NoPicture); Place(NoBackground);
        nextVideo = Videos.Select(v => v.Id).DefaultIfEmpty(100).Max() + 1;
    }

    public string Full(string path) => Path.GetFullPath(Path.Combine(Root, path));
    public static string Url(string path) => Host + "/web/resources/" + path;
    static string Clean(string s) => Regex.Replace(s ?? "", "[|;\r\n]", "");
    User U(int id) => Users.Find(u => u.Id == id);
    User U(string id) => int.TryParse(id, out var i) ? U(i) : null;
    Video V(string id) => Videos.Find(v => int.TryParse(id, out var i) && v.Id == i);
    string Pic(User u) => Url(u.Picture ?? NoPicture);
    IEnumerable<Video> Entries(int owner) => Videos.Where(v => v.Type == "E" && (owner == 0 || v.Owner == owner));

    // Records split by ';', each ending with it; the count, when named, leads record 0.
    static string List(IEnumerable<string> records, string count, string none)
    {
        var r = records.ToList();
        return r.Count == 0 ? none : (count == null ? "" : count + ":" + r.Count + "|") + string.Concat(r.Select(x => x + ";"));
    }

    // The reply of /admin/<name>, from the posted fields f and files; null answers 404.
    public string Handle(string name, Func<string, string> f, Func<string, IFormFile> file)
    {
        lock (this)
            return name.ToLowerInvariant() switch
            {
                "login" => Users.Find(u => u.Name == f("usernamePost") && u.Password == f("passwordPost"))?.Id.ToString() ?? "Incorrect",
                "confirm" => U(f("userIdPost"))?.Id.ToString() ?? "Fallo Login",
                "checkuser" => Users.Exists(u => u.Name.Equals(f("usernamePost"), StringComparison.OrdinalIgnoreCase)) ? "1" : "0",
                "checkemail" => Users.Exists(u => u.Email.Equals(f("emailPost"), StringComparison.OrdinalIgnoreCase)) ? "1" : "0",
                "createuser" => CreateUser(f),
                "infoprofile" or "infouser" => Profile(U(f("userIdPost"))),
                "editprofile" => EditProfile(U(f("userIdPost")), f("userNamePost"), f("userBioPost")),
                "infobanner" => Banner != null && File.Exists(Full(Banner)) ? Url(Banner) : "No event",
                "getfollow" => GetFollow(U(f("userIdPost")), f("type") == "1"),
                "getfollowone" => FollowOne(U(f("userIdPost")), U(f("userIdVisitorPost")), false),
                "addfollow" => FollowOne(U(f("userIdPost")), U(f("userIdVisitorPost")), true),
                "usersearch" => List(Users.Where(u => u.Name.Contains(f("searchPost") ?? "", StringComparison.OrdinalIgnoreCase))
                    .Select(u => $"ID:{u.Id}|Picture:{Pic(u)}|UserName:{u.Name}"), "NumUsers", None),
                "infovideos" or "infovideo" => Grid(U(f("userIdPost")), true),
                "infovideosvisitor" => Grid(U(f("userIdPost")), false),
                "infouservideo" => Feed(U(f("userIdPost")), f("resetPost") == "yes", f("lastVideoIdPost")),
                "infoshoot" => V(f("videoIdPost")) is { } v ? $"ID:{v.Id}|UserID:{v.Owner}|URL:{Url(v.File)}|Url:{Url(v.File)}|Picture:{Pic(U(v.Owner))}|UserName:{U(v.Owner).Name}" : None,
                "insertscore" => InsertScore(U(f("userIdPost")), V(f("videoIdPost")), f("scorePost")),
                "topten" => List(Entries(0).OrderByDescending(v => v.Score).ThenByDescending(v => v.Votes).ThenBy(v => v.Id).Take(10)
                    .Select(v => $"ID:{v.Id}|Picture:{Pic(U(v.Owner))}|Score:{v.Score}|Votes:{v.Votes}|SumTotal:100|UserName:{U(v.Owner).Name}"), null, None),
                "addcomment" => AddComment(U(f("userIdPost")), V(f("videoIdPost")), Clean(f("commentPost")).Trim()),
                "getcomments" => List(Comments.Where(c => c.Video == V(f("videoIdPost"))?.Id)
                    .Select(c => $"Picture:{Pic(U(c.User))}|Username:{U(c.User).Name}|Comment:{c.Text}"), "NumComments", "0"),
                "deletevideo" => DeleteVideo(V(f("videoIdPost"))),
                "upload_video" => UploadVideo(U(f("iduserPost")), f("type"), file("theFile")),
                "uploadpicture" => UploadPicture(U(f("iduserPost")), file("picturePost"), "profile"),
                "uploadpictureback" => UploadPicture(U(f("iduserPost")), file("picturePost"), "background"),
                _ => null,
            };
    }

    string CreateUser(Func<string, string> f)
    {
        var u = new User { Id = Users.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, Name = Clean(f("usernamePost")), Password = f("passwordPost") ?? "", Email = f("emailPost") ?? "", Birthday = f("birthdayPost") ?? "" };
        Users.Add(u);
        return u.Id.ToString();
    }

    string Profile(User u) => u == null ? None
        : $"ProfilePic:{Pic(u)}|BackgroundPic:{Url(u.Background ?? NoBackground)}|Age:{Age(u.Birthday)}|Followers:{Follows.Count(x => x.Followed == u.Id)}"
          + $"|Following:{Follows.Count(x => x.Follower == u.Id)}|Posts:{Entries(u.Id).Count()}|UserName:{u.Name}|Bio:{u.Bio}";

    // Whole years since the birthday, given as year-month-day without padding; empty when unreadable.
    static string Age(string birthday)
    {
        var p = birthday.Split('-');
        if (p.Length != 3 || !int.TryParse(p[0], out var y) || !int.TryParse(p[1], out var m) || !int.TryParse(p[2], out var d)) return "";
        var t = DateTime.Today;
        return (t.Year - y - (t.Month < m || t.Month == m && t.Day < d ? 1 : 0)).ToString();
    }

    string EditProfile(User u, string name, string bio)
    {
        if (u == null) return None;
        if (!string.IsNullOrWhiteSpace(Clean(name))) u.Name = Clean(name);
        u.Bio = Clean(bio);
        return "Done";
    }

    // Type 1: the followers of u; else (type 2) the users u follows. Every record carries both ids.
    string GetFollow(User u, bool followers) => List(Follows.Where(x => u != null && (followers ? x.Followed : x.Follower) == u.Id)
        .Select(x => (x, o: U(followers ? x.Follower : x.Followed)))
        .Select(r => $"UserId:{r.x.Follower}|UserFollow:{r.x.Followed}|Picture:{Pic(r.o)}|UserName:{r.o.Name}"), "NumFollow", None);

    // Whether u follows other (adding it first when asked), as the follow's record.
    string FollowOne(User u, User other, bool add)
    {
        if (u == null || other == null || u == other) return None;
        if (add && !Follows.Contains((u.Id, other.Id))) Follows.Add((u.Id, other.Id));
        return Follows.Contains((u.Id, other.Id)) ? $"UserId:{u.Id}|UserFollow:{other.Id}" : None;
    }

    // Own grid: every video of u; a visitor's: entries only. Newest first.
    string Grid(User u, bool own) => List(Videos.Where(v => u != null && v.Owner == u.Id && (own || v.Type == "E")).OrderByDescending(v => v.Id)
        .Select(v => $"ID:{v.Id}|Url:{Url(v.File)}|URL:{Url(v.File)}|Picture:{(v.Thumbnail == null ? "Empty" : Url(v.Thumbnail))}|State:{v.State}|Votes:{v.Votes}"),
        "NumVideos", "no videos");

    // Entries u has not scored, from the last one watched on, then the earlier ones; empty when none.
    string Feed(User u, bool reset, string last)
    {
        if (u == null) return "";
        if (reset) foreach (var k in Scores.Keys.Where(k => k.User == u.Id).ToList()) Scores.Remove(k);
        int.TryParse(last, out var from);
        return string.Concat(Entries(0).Where(v => !Scores.ContainsKey((u.Id, v.Id))).OrderBy(v => v.Id < from).ThenBy(v => v.Id)
            .Select(v => $"Id:{v.Id}|UserId:{v.Owner}|NumVideos:{Entries(v.Owner).Count()}|URL:{Url(v.File)}|Url:{Url(v.File)}|Picture:{Pic(U(v.Owner))}|Votes:{v.Votes}|UserName:{U(v.Owner).Name};"));
    }

    // A user's score replaces their earlier one for the video; each first score adds a vote.
    string InsertScore(User u, Video v, string score)
    {
        if (u == null || v == null) return None;
        double.TryParse((score ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var s);
        s = double.IsFinite(s) ? Math.Clamp(s, 0, 100) : 0;
        if (Scores.TryGetValue((u.Id, v.Id), out var old)) v.Sum -= old; else v.Votes++;
        v.Sum += s;
        Scores[(u.Id, v.Id)] = s;
        return "Done";
    }

    string AddComment(User u, Video v, string text)
    {
        if (u == null || v == null || text == "") return None;
        Comments.Add(new Comment { Video = v.Id, User = u.Id, Text = text });
        return "Done";
    }

    string DeleteVideo(Video v)
    {
        if (v == null) return null;
        Videos.Remove(v);
        Comments.RemoveAll(c => c.Video == v.Id);
        foreach (var k in Scores.Keys.Where(k => k.Video == v.Id).ToList()) Scores.Remove(k);
        return "";
    }

    void Save(string path, IFormFile file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
        using var s = File.Create(Full(path));
        file.CopyTo(s);
    }

    // The clip is kept under the basename of the posted (device) path; no thumbnail is made.
    string UploadVideo(User u, string type, IFormFile file)
    {
        if (u == null || file == null) return None;
        var name = file.FileName.Split('/', '\\').Last();
        var v = new Video { Id = nextVideo++, Owner = u.Id, Type = type == "E" ? "E" : "D", State = type == "E" ? "E" : "B" };
        v.File = $"{u.Id}/videos/{(name.Trim('.') == "" ? $"v{v.Id}.mp4" : name)}";
        Save(v.File, file);
        Videos.Add(v);
        return "se guardo";
    }

    // Stored at the fixed path the app assumes, and under a new unique name that the user's replies
    // give, so caches keyed by the URL's basename tell users and uploads apart.
    string UploadPicture(User u, IFormFile file, string kind)
    {
        if (u == null || file == null) return None;
        var unique = $"{u.Id}/images/{kind}/{kind}{u.Id}_{++uploads}.jpg";
        Save($"{u.Id}/images/{kind}/{kind}.jpg", file);
        Save(unique, file);
        if (kind == "profile") u.Picture = unique; else u.Background = unique;
        return "se guardo1";
    }
}
