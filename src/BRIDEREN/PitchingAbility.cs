/*
 * One pitch a pitcher owns, with its velocity and page; the type is serialized using the enum's
 * alias option.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{

	[Serializable]
	public class PitchingAbility
	{
		[JsonProperty("typ")]
		[JsonEnum(Option = JsonEnumOptions.UseAlias)]
		public PitchType type;

		[JsonProperty("vlc")]
		public int velocity;

		[JsonProperty("pag")]
		public int page;
	};
}
