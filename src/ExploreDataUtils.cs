/// <summary>
/// The explore data that other modules read without knowing ExploreDataBase: the explore page or
/// manager hands in the getters once its data is loaded, and a getter left null contributes
/// nothing.
/// </summary>
public static class ExploreDataUtils
{
    public delegate bool HasGotTodayProp();
    public delegate int GetScore();

    public static HasGotTodayProp _hasGotTodayProp;
    public static GetScore _getScore;
    public static GetScore _getPointExceed;
    public static GetScore _getChallengeScore;

    public static void InitHasGotTodayPropFunc(HasGotTodayProp hasGotTodayProp)
    {
        _hasGotTodayProp = hasGotTodayProp;
    }

    public static void InitExploreGetDataFunc(GetScore getScore, GetScore getPointExceed, GetScore getChallengeScore = null)
    {
        _getScore = getScore;
        _getPointExceed = getPointExceed;
        _getChallengeScore = getChallengeScore;
    }
}
