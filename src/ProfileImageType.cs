/// <summary>
/// Names which of a profile's two images is meant: picture or background.
/// </summary>
public enum ProfileImageType
{
    PROFILE,
    BACKGROUND
}
