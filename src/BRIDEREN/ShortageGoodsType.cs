/*
 * Lists seven kinds of goods that can run short, numbered from 0.
 */
namespace BRIDEREN
{
	public enum ShortageGoodsType
	{
		Ball,
		Dia,
		Gold,
		SkillPoint,
		LimitTicket_SR,
		LimitTicket_SSR,
		LimitTicket_UR,
	}
}
