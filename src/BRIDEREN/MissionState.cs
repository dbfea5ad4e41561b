/*
 * Adds progress and a rewardable flag, and the three state properties split missions so that each
 * one falls in exactly one of Ing, Complete and Clear.
 */
namespace BRIDEREN
{
	public class MissionState : MissionBasic
	{
		[Valvador.LitJson.JsonProperty("prg")]
		public int progress;

		[Valvador.LitJson.JsonProperty("rwd")]
		public bool rewardable;

		public bool State_Ing {
			get
			{
				return progress < completeValue;
			}
		}

		public bool State_Complete {
			get
			{
				return progress >= completeValue && !rewardable;
			}
		}

		public bool State_Clear {
			get
			{
				return progress >= completeValue && rewardable;
			}
		}
	}
}
