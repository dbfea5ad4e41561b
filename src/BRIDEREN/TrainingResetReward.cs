namespace BRIDEREN {

	/// <summary>
	/// Row of the TransferTrainingResetRewardData table. The table is loaded into GameData but no
	/// code reads a row, so it carries no members.
	/// </summary>
	public class TrainingResetReward {
	}
}
