// Stand-in for the game's analytics service: no analytics is sent and nothing is kept.

public class AnalysisManager
{
    private static AnalysisManager _instance;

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

    public void SetAccount()
    {
    }
}
