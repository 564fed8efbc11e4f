/*
 * One reward row: Init finds the rank, grade and reward labels, and SetData15Grade then writes the
 * ranges and the count.
 */
using UnityEngine;

public class UIRewardItem : MonoBehaviour
{
	private UILabel LbRank;
	private UILabel LbGrade;
	private UILabel LbReward;

	public void Init()
	{
		LbRank = transform.FindChild("LB_Rank").GetComponent<UILabel>();
		LbGrade = transform.FindChild("LB_Grade").GetComponent<UILabel>();
		LbReward = transform.FindChild("LB_Reward").GetComponent<UILabel>();
	}

	public void SetData15Grade(int RankMin, int RankMax, byte GradeMin, byte GradeMax, int Index, int RewardCount, bool bIsPercentage)
	{
		string unit = bIsPercentage ? "%" : string.Empty;
		// Equal bounds, or a RankMax of 0, give one value: (3, 0) shows "3", while (1, 10) as a
		// percentage shows "1% ~ 10%".
		LbRank.text = RankMin == RankMax || RankMax == 0 ? string.Format("{0}{1}", RankMin, unit) : string.Format("{0}{2} ~ {1}{2}", RankMin, RankMax, unit);
		LbGrade.text = GradeMin == GradeMax ? GradeMin.ToString() : string.Format("{0} ~ {1}", GradeMin, GradeMax);
		// A count of 5 shows "x5".
		LbReward.text = string.Format("x{0}", RewardCount);
	}
}
