// Stand-in for the game's analytics service: no analytics is sent; it only keeps the account it is handed.

public class AnalysisManager
{
    private static AnalysisManager _instance;

    private string _account;

    public static AnalysisManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnalysisManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// src calls it with no account, so the kept account stays null there.
    /// </summary>
    public void SetAccount(string account = null)
    {
        _account = account;
    }
}
