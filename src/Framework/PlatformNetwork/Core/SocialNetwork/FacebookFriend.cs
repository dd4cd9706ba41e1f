/// <summary>
/// One friend as passed to the social listener, held in plain public fields.
/// </summary>
public class FacebookFriend
{
    public string id;
    public string name;
    public string picture;
    public bool installed;
}
