using System;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// The ability a training step raised, and by how much.
	/// </summary>
	[Serializable]
	public class TrainingResult {

		[JsonProperty("abt")]
		public PlayerAbilityType abilityType;

		[JsonProperty("abv")]
		public int abilityValue;

		public TrainingResult Copy() {
			return (TrainingResult)MemberwiseClone();
		}
	}
}
