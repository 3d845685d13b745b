/// <summary>
/// Tells a profile seen as the signed-in user's own from one being visited.
/// </summary>
public enum ProfileType
{
    OWN,
    VISITOR
}
