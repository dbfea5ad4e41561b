/*
 * Lets the user pick the material cards needed to raise a target card's rarity. Open looks up the
 * rarity-up property for the target's grade, which sets both the required material count and the
 * material grade. SetInfo then lists the user's other non-anonymous cards of that grade and makes
 * every selection change refresh the OK button and the count label. OK is enabled only when enough
 * cards are selected and each one reports itself as valid material. Confirming returns the
 * selected card ids as an array.
 */
using System;
using System.Linq;

namespace BRIDEREN
{
    public class PlayerRarityUpMaterialPopup : Valvador.NGUIPopup
    {
		[UnityEngine.SerializeField] private PlayerCardList materialPlayerList;

		/// <summary>
		/// Required material count, copied from the property in Open. It is also passed to the
		/// list's Init as the selection limit.
		/// </summary>
		private int maxSelection = 0;
		private RarityUpProperty currentProperty;
        private Player targetPlayer;
		private Player materialPlayer;

		public PlayerRarityUpMaterialPopup()
		{
		}

		public Valvador.PopupState Open(Player targetPlayer)
		{
			this.targetPlayer = targetPlayer;
			// The target's grade picks the property, and its materialCount and materialGrade drive
			// the filtering and validation below.
			this.currentProperty = CommonData.gameData.GetRarityUpProperty(targetPlayer.PlayerOrigin.grade);
			this.maxSelection = this.currentProperty.materialCount;

			ShowLayer();

			SetInfo();

			return this.state;
		}

		protected override void OnFirstShow()
		{
		}

		private void SetInfo()
		{
			InitMaterialPlayers();
			SetState_SelectBtn();
		}

		private void InitMaterialPlayers()
		{
			// 본인 카드를 제외한 다음 필터를 활성화한 리스트 출력
			var players = CommonData.players.FindAll(p => p.id != this.targetPlayer.id && !p.PlayerOrigin.IsAnonymous && p.PlayerOrigin.grade == currentProperty.materialGrade);
			var filterValue = new PlayerFilter(PlayerFilterType.All);
            filterValue.grades = null;
			this.materialPlayerList.AvailableFilterValues = filterValue;

			this.materialPlayerList.Init(players, PlayerFilterType.All, null, null, this.maxSelection, true, true);
			this.materialPlayerList.OnSelectionChange = delegate ()
			{
				// Only the first selection is forwarded, but SetState_SelectBtn recomputes the OK
				// state from the whole selection.
				OnClick_MaterialPlayer(this.materialPlayerList.Selections.Count > 0 ? this.materialPlayerList.Selections[0] : null);
			};

			this.Find<UILabel>("Info/PlayerList/Empty").text = string.Format(Localization.Get("RarityUp_MaterialPop_CardNone"), PlayerGradeUtils.GetCode(this.currentProperty.materialGrade));
			// The notice appears only when no card passes the FindAll filter.
			this.Find("Info/PlayerList/Empty").SetActive(players.Count == 0);
		}

		private void SetState_SelectBtn()
		{
			this.Find<UIButton>("Info/Frame/OK").isEnabled = IsValidGradeUpMaterial();
			this.Find<UILabel>("Info/Count").text = string.Format(Localization.Get("RarityUp_MaterialPop_Txt"), this.materialPlayerList.Selections.Count, this.maxSelection);
		}

		private bool IsValidGradeUpMaterial()
		{
			// Too few selections fail at once: with materialCount 3 and two cards picked, OK stays
			// disabled.
			if (this.materialPlayerList.Selections.Count < this.maxSelection)
				return false;

			foreach (var player in this.materialPlayerList.Selections)
			{
				if (player.IsValidGradeUpMaterial == false)
					return false;
			}

			return true;
		}

		private void OnSyncPlayers()
		{
			SetInfo();
		}

		protected override void OnResult(Valvador.PopupResults result)
		{
			if (result == Valvador.PopupResults.OK)
			{
				// The ids go into ResultParam before base.OnResult runs, so whoever opened the
				// popup can read them from the returned PopupState.
				this.state.ResultParam = this.materialPlayerList.Selections.ConvertAll(p => p.id).ToArray();
			}
			base.OnResult(result);
		}

		private void OnClick_MaterialPlayer(Player player)
		{
			this.materialPlayer = player;
			SetState_SelectBtn();
		}
    }
}
