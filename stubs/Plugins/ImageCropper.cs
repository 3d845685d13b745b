// Stand-in for the ImageCropper plugin: nothing in the app opens a cropper, so it is never open.
public sealed class ImageCropper
{
    public static ImageCropper Instance { get; } = new ImageCropper();

    public bool IsOpen => false;
}
