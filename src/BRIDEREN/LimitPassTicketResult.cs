/*
 * Carries the change in SR, SSR and UR limit-pass ticket counts, read from JSON under short keys.
 */
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {
	public class LimitPassTicketResult {

		// SR限界突破チケット増減数
		[JsonProperty("srtc")]
		public int srTicketCount;

		// SSR限界突破チケット増減数
		[JsonProperty("ssrtc")]
		public int ssrTicketCount;

		// UR限界突破チケット増減数
		[JsonProperty("urtc")]
		public int urTicketCount;
	}
}
