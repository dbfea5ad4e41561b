/*
 * Draws a small player card from whatever player-like object its DataHolder receives. OnDataChange
 * picks a DrawCard overload by runtime type, each overload resolves a PlayerOrigin (directly,
 * through a property, or by id lookup in CommonData), and DrawCommon sets the textures and toggles
 * the overlay objects from that origin's grade and card type. Null data, or any other type, leaves
 * the card as it was.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	[RequireComponent(typeof(DataHolder))]
	public class PlayerSmallCardTextureRenderer : DataRenderer
	{
		[SerializeField]
		private UITexture card;
		[SerializeField]
		private UITexture bg;
		[SerializeField]
		private GameObject interLeagueMVP;
		[SerializeField]
		private GameObject monthlyMVP;
		[SerializeField]
		private GameObject signatureAllstar;
		[SerializeField]
		private GameObject gradeUp;
		[SerializeField]
		private GameObject effect_UR;

		internal override void OnDataChange(object value)
		{
			if (value != null)
			{
				if (value is LineupPlayer)
				{
					DrawCard(value as LineupPlayer);
				}
				else if (value is Player)
				{
					DrawCard(value as Player);
				}
				else if (value is PlayerOrigin)
				{
					DrawCard(value as PlayerOrigin);
				}
				else if (value is IngamePlayer)
				{
					DrawCard(value as IngamePlayer);
				}
				else if (value is UnknownPlayer)
				{
					DrawCard(value as UnknownPlayer);
				}
			}
		}

		private void DrawCommon(PlayerOrigin origin)
		{
			if (bg != null)
			{
				// Places the background below the card by an amount that grows as the grade value
				// falls: with card depth 10, grade value 5 puts the background at 8 and grade
				// value 3 puts it at 6.
				bg.depth = card.depth - 2 - (5 - (int)origin.grade);
				TextureStyles.SmallPlayerCardBG(bg, origin);
			}

			if (card != null)
			{
				TextureStyles.SmallPlayerCard(card, origin);
			}

			if (interLeagueMVP != null)
			{
				// Each badge object is shown only for its own card type, so new data turns off
				// badges left over from the previous card.
				interLeagueMVP.SetActive(origin.cardType == CardType.INTER_LEAGUE_MVP);
			}

			if (monthlyMVP != null)
			{
				monthlyMVP.SetActive(origin.cardType == CardType.MONTHLY_MVP);

				if (origin.cardType == CardType.MONTHLY_MVP)
				{
					monthlyMVP.GetComponent<UISprite>().spriteName = origin.BadgeSpriteName;
				}
			}

			if (signatureAllstar != null)
			{
				signatureAllstar.SetActive(origin.cardType == CardType.SIGNATURE_ALLSTAR);
			}

			if (gradeUp != null)
			{
				gradeUp.SetActive(origin.cardType == CardType.GRADE_UP);
			}

			if (effect_UR != null)
			{
				effect_UR.SetActive(origin.grade == PlayerGrade.U_RARE);
			}
		}

		private void DrawCard(Player player)
		{
			DrawCommon(player.PlayerOrigin);
		}

		private void DrawCard(PlayerOrigin origin)
		{
			DrawCommon(origin);
		}

		private void DrawCard(LineupPlayer lineupPlayer)
		{
			DrawCommon(CommonData.FindPlayerOrigin(lineupPlayer.playerOriginId));
		}

		private void DrawCard(IngamePlayer ingamePlayer)
		{
			DrawCommon(ingamePlayer.PlayerOrigin);
		}

		private void DrawCard(InitialPlayer initialPlayer)
		{
			DrawCommon(CommonData.FindPlayerOrigin(initialPlayer.playerOriginId));
		}

		private void DrawCard(UnknownPlayer player)
		{
			DrawCard(player.PlayerOrigin);
		}
	}
}
