namespace BRIDEREN
{
    /// <summary>
    /// 클랜 주간 미션 팝업이 상위 메뉴에 넘겨주는 결과.
    /// </summary>
    public class ClanWeeklyMissionResultParam
    {
        /// <summary>
        /// 갱신된 클랜 정보.
        /// </summary>
        public Clan clan;

        /// <summary>
        /// 수령 가능한 완료 미션이 없는지 여부.
        /// </summary>
        public bool isEmptyCompleteMission;
    }
}
