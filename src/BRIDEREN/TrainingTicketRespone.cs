using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Training tickets held, one Item per ticket kind.
	/// </summary>
	public class TrainingTicketRespone {

		[JsonProperty("rtk")]
		public Item rTicket;

		[JsonProperty("srt")]
		public Item srTicket;

		[JsonProperty("sst")]
		public Item ssrTicket;

		[JsonProperty("ret")]
		public Item retrainingTicket;

		/// <summary>
		/// Copies the tickets too, so amounts changed on the copy leave this one as it is.
		/// </summary>
		public TrainingTicketRespone Copy() {
			var copy = (TrainingTicketRespone)MemberwiseClone();
			copy.rTicket = this.rTicket != null ? this.rTicket.Copy() : null;
			copy.srTicket = this.srTicket != null ? this.srTicket.Copy() : null;
			copy.ssrTicket = this.ssrTicket != null ? this.ssrTicket.Copy() : null;
			copy.retrainingTicket = this.retrainingTicket != null ? this.retrainingTicket.Copy() : null;
			return copy;
		}
	}
}
