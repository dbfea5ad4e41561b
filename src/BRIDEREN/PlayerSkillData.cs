namespace BRIDEREN {

	/// <summary>
	/// One skill slot of a player as the skill screens show it (built by Player.GetPlayerSkillDatas).
	/// </summary>
	public class PlayerSkillData {
		public int slotNum;
		public int unlockLevel;
		public bool bUnlock;
		public PlayerSkill skill;
	}
}
