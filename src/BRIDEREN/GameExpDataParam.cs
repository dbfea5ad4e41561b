using GameLogic;
using GameDataDefine;

namespace BRIDEREN
{
	/// <summary>
	/// Groups the three inputs that the result experience calculation reads.
	/// </summary>
	public class GameExpDataParam
	{
		/// <summary>
		/// 결과 경험치 계산시 사용할 인게임 상태값 (스킬 경험치 획득)
		/// </summary>
		public IngameState ingameState;

		/// <summary>
		/// 결과 경험치 계산시 사용될 게임 시작 데이터 파라미터 (특수 승리류 경험치 획득 = 시그니처 보스용)
		/// </summary>
		public GameStartDataParam startParam;

		/// <summary>
		/// 결과 경험치 계산시 사용될 경기 결과(정상 종료, 승무패 포함)
		/// </summary>
		public GameResult result;
	}
}
