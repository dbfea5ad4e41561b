/*
 * Renders a player's ability names and values into paired label arrays, taking a lineup entry, a
 * player or a player origin as data. A lineup entry is turned into a player through the nearest
 * parent LineupDataHolder, or through CommonData when no holder exists. The lineup ability then
 * comes from a LineupBuilder or that holder, and otherwise from the player's own ability. An
 * origin alone shows its default ability. Both UpdateAbility overloads choose ability types by the
 * origin's main position and fill one name and value pair per slot.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerAbilityRenderer : DataRenderer
	{
		[SerializeField] private UILabel[] ab_Names;
		/// <summary>
		/// Read by the same index as ab_Names, so it and the ability type list need at least as
		/// many entries as ab_Names.
		/// </summary>
		[SerializeField] private UILabel[] ab_Values;

		// 다양한 곳에서 설정할 수 있으니 그에 따라 다르게 설정되는 값이 이곳에 있다.
		protected   Player          player;
		protected   PlayerOrigin    origin;
		protected   LineupPlayer    lineupPlayer;

		protected LineupDataHolder lineupDataHolder;
		// 처음 시도하는 곳에서 딱 한 번만 라인업 정보를 찾아낸다.
		private   bool            lineupDataFinded;

		// 빌더가 필요한 경우 먼저 설정해주시오
		public LineupBuilder LineupBuilder { get; set; }

		/// <summary>
		/// Fields are cleared first so values from the previous data do not carry into this render.
		/// </summary>
		internal override void OnDataChange(object value) {
			this.player = null;
			this.origin = null;
			this.lineupPlayer = null;

			lineupPlayer = value as LineupPlayer;
			if (lineupPlayer != null) {
				FindLineupData();
				if (lineupDataHolder != null) {
					player = lineupDataHolder.FindPlayer(this.lineupPlayer.playerId);
				} else {
					player = CommonData.FindPlayer(this.lineupPlayer.playerId);
				}
				this.origin = player.PlayerOrigin;
				UpdateAbility(player);
			} else
			{
				var playerData = value as Player;
				if (playerData != null)
				{
					// 만일 이 상황이면 선수와 선수의 원 데이터를 모두 확보한다.
					this.player = playerData;
					this.origin = playerData.PlayerOrigin;
					UpdateAbility(this.player);
				}
				else
				{
					this.origin = value as PlayerOrigin;
					if (this.origin != null) {
						UpdateAbility(this.origin);
					}
				}
			}
		}

		protected void FindLineupData() {
			if(!lineupDataFinded) {
				// The flag is set before the lookup, so a null result is kept and the parents are
				// not searched again.
				lineupDataFinded = true;
				lineupDataHolder = UIUtils.FindInParents<LineupDataHolder>(gameObject);
			}
		}

		/// <summary>
		/// Ability types come from this.origin, not from the parameter, so callers must set origin
		/// first.
		/// </summary>
		protected void UpdateAbility(Player player) {
			PlayerAbility ability;
			PlayerAbilityType[] types 
				= PlayerAbilityTypeUtils.AllAbilities(this.origin.mainPosition);

            // A builder taken from the holder is kept in the property and is used for all later
            // data.
            if (LineupBuilder == null && lineupDataHolder != null) {
                LineupBuilder = lineupDataHolder.Builder;
            }

            for (int i = 0; i < this.ab_Names.Length; i++) {
                PlayerAbilityType type = types[i];

                if (LineupBuilder != null) {
                    // The choice does not depend on i, so every slot reads from the same ability.
                    ability = LineupBuilder.GetLineupAbility(player);
                } else if (lineupDataHolder == null) {
                    ability = player.playerAbility;
                } else {
                    ability = lineupDataHolder.GetLineupAbility(player);
                }

                int value = PlayerAbilityTypeUtils.GetValue(type, ability);

				this.ab_Names[i].text = I18nUtils.ToLocalizedString(type);
				LableStyles.AbilityValueColor(this.ab_Values[i], value);
			}
		}

		protected void UpdateAbility(PlayerOrigin origin) {
			PlayerAbility ability = origin.defaultAbility;
			PlayerAbilityType[] types =
				PlayerAbilityTypeUtils.AllAbilities(origin.mainPosition);

			for (int i = 0; i < this.ab_Names.Length; i++) {
				PlayerAbilityType type = types[i];
				int value = PlayerAbilityTypeUtils.GetValue(type, ability);

				this.ab_Names[i].text = I18nUtils.ToLocalizedString(type);
				LableStyles.AbilityValueColor(this.ab_Values[i], value);
			}
		}
	}
}
