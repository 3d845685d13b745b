// Stand-in for NativeGallery, the phone's gallery: the gallery is the folder
// Application.persistentDataPath + "/NGallery/"; saving writes a PNG there, picking answers with
// the newest image or video in it (null when there is none). Permission is always granted.
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied, Granted, ShouldAsk }

    public delegate void MediaSaveCallback(string error);
    public delegate void MediaPickCallback(string path);

    static string Folder => Application.persistentDataPath + "/NGallery/";

    public static Permission SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback)
    {
        Directory.CreateDirectory(Folder);
        using (var file = File.Create(Folder + filename))
            new ImageWriter().WritePng(image.Pixels, image.width, image.height, ColorComponents.RedGreenBlueAlpha, file);
        callback?.Invoke(null);
        return Permission.Granted;
    }

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title, string mime) =>
        Pick(callback, ".png", ".jpg", ".jpeg");

    public static Permission GetVideoFromGallery(MediaPickCallback callback, string title, string mime) =>
        Pick(callback, ".mp4");

    static Permission Pick(MediaPickCallback callback, params string[] extensions)
    {
        var folder = new DirectoryInfo(Folder);
        callback(folder.Exists ? folder.GetFiles().Where(f => extensions.Contains(f.Extension.ToLowerInvariant()))
            .OrderBy(f => f.LastWriteTimeUtc).LastOrDefault()?.FullName : null);
        return Permission.Granted;
    }
}
