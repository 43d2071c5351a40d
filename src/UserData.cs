/// <summary>
/// Another player's shared park as the server lists it: whose it is, the layout, and its likes.
/// </summary>
public class UserData
{
    public string Phone { get; set; }
    public string ExploreData { get; set; }
    public int UserLikeCount { get; set; }
    public bool IsLikedUser { get; set; }
}
