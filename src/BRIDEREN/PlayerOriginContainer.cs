using System;
using System.Collections.Generic;

namespace BRIDEREN {

	/// <summary>
	/// One text asset of the "playerorigin" bundle, read with JsonUtility: {"playerOrigins":[...]}.
	/// </summary>
	[Serializable]
	public class PlayerOriginContainer {
		public List<PlayerOrigin> playerOrigins;
	}
}
