/// <summary>
/// Serializable row type of the ResNewbieReward table, listed through
/// ResouceManager.ListNewbieReward.
/// </summary>
[System.Serializable]
public class ResNewbieReward
{
	public enum ERewardType
	{
		ETime,
		ELevel
	}

	public ERewardType RewardType;
	public int Value;
	public int ItemIndex;
}
