/*
 * Computes the player's total score from explore, challenge, daily examination, share and walk
 * results, and stores it on ModuleLocalData. The method is hooked to ModuleLocalData's
 * CalcScoreAction when the runtime loads, so it runs whenever that action is invoked.
 */
using System;
using UnityEngine;
using Miroza.Config;

/// <summary>
/// 模块内分数计算方法
/// </summary>
public class ModuleCalculateScore : MonoBehaviour
{
    /// <summary>
    /// Play1场景序号
    /// </summary>
    private const int Play1Index = 1;

    /// <summary>
    /// 运行时初始化加载方法
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        //初始化时绑定分数计算触发委托
        ModuleLocalData.Instance.CalcScoreAction += CalcScore;
    }

    /// <summary>
    /// 计算总分数
    /// 公式为=(自由探索分数+挑战赛分数+百科科目分数+分享分数+科学漫步分数)
    /// </summary>
    /// <returns>总分数</returns>
    public static Int CalcScore()
    {
        int exploreScore = 0;

        //自由探索分数
        int freeRecordScore = 0;
        // A missing provider adds nothing. Explore is the free-record value times its coefficient
        // plus the challenge value times the star score, so 4 at coefficient 10 and 3 at 5 give
        // 55.
        if (ExploreDataUtils._getScore != null)
        {
            //产生自由探索分数
            freeRecordScore = ExploreDataUtils._getScore() * ModuleConstantData.Instance.ExploreFreeRecordCoefficient;
        }

        //挑战赛分数
        int challengeStarScore = 0;
        if (ExploreDataUtils._getChallengeScore != null)
        {
            //产生挑战赛分数            
            challengeStarScore = ExploreDataUtils._getChallengeScore() * ModuleConstantData.Instance.ExploreChallengeStarScore;
        }

        //探索分数由自由探索分数和挑战赛分数叠加而成
        exploreScore = freeRecordScore + challengeStarScore;

        //白今日科目总分数
        int examinationScore = 0;
        // Adds every value recorded for today's completed examinations; an empty dictionary adds
        // 0.
        foreach (var item in CompleteBaiKeExamination.Instance._completeTodaysDic)
        {
            examinationScore += item.Value;
        }

        //分享分数
        int shareScore = 0;
        // Each platform's share count is multiplied by its points: Wechat and QQ use
        // ShareQQWeChatScore, and WechatTimeLine and QZone use ShareQzoneScore. A platform without
        // an entry adds 0.
        if (ModuleLocalData.Instance.ShareNotes.ContainsKey("Wechat"))
        {
            shareScore += ModuleLocalData.Instance.ShareNotes["Wechat"] * ModuleConstantData.Instance.ShareQQWeChatScore;
        }
        if (ModuleLocalData.Instance.ShareNotes.ContainsKey("WechatTimeLine"))
        {
            shareScore += ModuleLocalData.Instance.ShareNotes["WechatTimeLine"] * ModuleConstantData.Instance.ShareQzoneScore;
        }
        if (ModuleLocalData.Instance.ShareNotes.ContainsKey("QQ"))
        {
            shareScore += ModuleLocalData.Instance.ShareNotes["QQ"] * ModuleConstantData.Instance.ShareQQWeChatScore;
        }
        if (ModuleLocalData.Instance.ShareNotes.ContainsKey("QZone"))
        {
            shareScore += ModuleLocalData.Instance.ShareNotes["QZone"] * ModuleConstantData.Instance.ShareQzoneScore;
        }

        //科学漫步分数
        int walkScore = ConfigUtils.GetConfig<StepPointConfig>().GetScore(_item =>
        {
            // The config's scoring counts only step points whose stored state is Finish.
            return ModuleLocalData.Instance.GetStepPointState(_item.id).Equals(StepPointState.Finish);
        });

        //计算科学套餐分数
        ModuleLocalData.Instance.FenlatixScore = new Int(exploreScore+examinationScore+ shareScore + walkScore);
        // The total is stored on ModuleLocalData as well as returned, so readers of FenlatixScore
        // see the latest result.
        return ModuleLocalData.Instance.FenlatixScore;
    }
}
