/*
 * Extension methods that choose sprite names on a UISprite, or on a UIButton, from a team, grade,
 * flag or id. Most build the name by adding a value to a fixed prefix or by picking one of two
 * literals. Each returns the same object so calls can chain. Many call MakePixelPerfect after
 * setting the name so the widget takes the new sprite's native size. The others leave the size as
 * it was. No state is kept between calls.
 */
using BRIDEREN;
using UnityEngine;

public static class SpriteStyles
{
	/// <summary>
	/// Builds "Emblem_" plus the team's sprite name. Passing pixelPerfect false keeps the widget's
	/// current size.
	/// </summary>
	public static UISprite LargeTeamLogo(this UISprite sprite, TeamOrigin originalTeam, bool pixelPerfect = true)
	{
		sprite.spriteName = $"Emblem_{originalTeam.GetSpriteName()}";
		if (pixelPerfect)
		{
			sprite.MakePixelPerfect();
		}
		return sprite;
	}

	/// <summary>
	/// localScale is assigned after MakePixelPerfect, so the given scale is the transform's final
	/// scale.
	/// </summary>
	public static UISprite LargeTeamLogo(this UISprite sprite, TeamOrigin originalTeam, Vector3 scale)
	{
		sprite.spriteName = $"Emblem_{originalTeam.GetSpriteName()}";
		sprite.MakePixelPerfect();
		sprite.transform.localScale = scale;
		return sprite;
	}

	/// <summary>
	/// Same as LargeTeamLogo but with the "main_team_logo_" prefix.
	/// </summary>
	public static UISprite SmallTeamLogo(this UISprite sprite, TeamOrigin originalTeam, bool pixelPerfect = true)
	{
		sprite.spriteName = $"main_team_logo_{originalTeam.GetSpriteName()}";
		if (pixelPerfect)
		{
			sprite.MakePixelPerfect();
		}
		return sprite;
	}

	public static UISprite SmallTeamLogo(this UISprite sprite, TeamOrigin originalTeam, Vector3 scale)
	{
		sprite.spriteName = $"main_team_logo_{originalTeam.GetSpriteName()}";
		sprite.MakePixelPerfect();
		sprite.transform.localScale = scale;
		return sprite;
	}

	/// <summary>
	/// The "_ss_" and "_M_" variants always resize to native size and have no flag or scale
	/// overload.
	/// </summary>
	public static UISprite SmallTeamLogo_SS(this UISprite sprite, TeamOrigin originalTeam)
	{
		sprite.spriteName = $"Emblem_ss_{originalTeam.GetSpriteName()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	public static UISprite MediumTeamLogo(this UISprite sprite, TeamOrigin originalTeam)
	{
		sprite.spriteName = $"Emblem_M_{originalTeam.GetSpriteName()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Both overloads take the grade code from a different player type and add it to the same
	/// "Minicard_rarity_" prefix.
	/// </summary>
	public static UISprite PlayerSmallFrame(this UISprite sprite, PlayerOrigin player)
	{
		sprite.spriteName = $"Minicard_rarity_{player.grade.GetCode()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	public static UISprite PlayerSmallFrame(this UISprite sprite, InitialPlayer player)
	{
		sprite.spriteName = $"Minicard_rarity_{player.grade.GetCode()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Spaces in the grade text are removed, so a text such as "X Y" gives "grade_emblem_XY". No
	/// resize follows.
	/// </summary>
	public static UISprite PlayerGradeEmblem(this UISprite sprite, PlayerOrigin player)
	{
		sprite.spriteName = $"grade_emblem_{player.grade.GetText().Replace(" ", string.Empty)}";
		return sprite;
	}

	public static UISprite PlayerGradeMark(this UISprite sprite, PlayerOrigin player)
	{
		sprite.spriteName = $"rarity_{player.grade.GetCode()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	public static UISprite PlayerGradeMark(this UISprite sprite, PlayerGrade grade)
	{
		sprite.spriteName = $"rarity_{grade.GetCode()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Adds "_gray" after the code, so it uses the same code as PlayerGradeMark.
	/// </summary>
	public static UISprite PlayerGradeMark_Gray(this UISprite sprite, PlayerGrade grade)
	{
		sprite.spriteName = $"rarity_{grade.GetCode()}_gray";
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// A grade outside the four listed cases leaves the previous sprite name in place, but the
	/// widget is still resized to it.
	/// </summary>
	public static UISprite SkillBlockGradeMark(this UISprite sprite, PlayerSkillBlockGrade grade)
	{
		switch (grade)
		{
		case PlayerSkillBlockGrade.BRONZE:
			sprite.spriteName = "iconBlock_Bronze";
			break;
		case PlayerSkillBlockGrade.SILVER:
			sprite.spriteName = "iconBlock_Silver";
			break;
		case PlayerSkillBlockGrade.GOLD:
			sprite.spriteName = "iconBlock_Gold";
			break;
		case PlayerSkillBlockGrade.PLATINUM:
			sprite.spriteName = "iconBlock_Platinum";
			break;
		}
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Same mapping as SkillBlockGradeMark with a "_Disable" suffix, and the same fall-through for
	/// unlisted grades.
	/// </summary>
	public static UISprite SkillBlockGradeMark_Gray(this UISprite sprite, PlayerSkillBlockGrade grade)
	{
		switch (grade)
		{
		case PlayerSkillBlockGrade.BRONZE:
			sprite.spriteName = "iconBlock_Bronze_Disable";
			break;
		case PlayerSkillBlockGrade.SILVER:
			sprite.spriteName = "iconBlock_Silver_Disable";
			break;
		case PlayerSkillBlockGrade.GOLD:
			sprite.spriteName = "iconBlock_Gold_Disable";
			break;
		case PlayerSkillBlockGrade.PLATINUM:
			sprite.spriteName = "iconBlock_Platinum_Disable";
			break;
		}
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// A batter gets the alpha10 background, and any other position gets alpha5.
	/// </summary>
	public static UISprite TableCell(this UISprite sprite, bool batter)
	{
		sprite.spriteName = ((!batter) ? "bg_blue_alpha5" : "bg_blue_alpha10");
		return sprite;
	}

	/// <summary>
	/// Blue for batters, red otherwise.
	/// </summary>
	public static UISprite TableCell2(this UISprite sprite, bool batter)
	{
		sprite.spriteName = ((!batter) ? "table_red_2" : "table_blue_2");
		return sprite;
	}

	/// <summary>
	/// Color comes from batter and on/off from highlight. For example, a pitcher with highlight
	/// gives "SkillPannel_red_on".
	/// </summary>
	public static UISprite TableCell3(this UISprite sprite, bool batter, bool highlight = false)
	{
		if (batter)
		{
			sprite.spriteName = ((!highlight) ? "SkillPannel_blue_off" : "SkillPannel_blue_on");
		}
		else
		{
			sprite.spriteName = ((!highlight) ? "SkillPannel_red_off" : "SkillPannel_red_on");
		}
		return sprite;
	}

	public static UISprite TableCell4(this UISprite sprite, bool highlight = false)
	{
		sprite.spriteName = ((!highlight) ? "MissionPannel_off" : "MissionPannel_on");
		return sprite;
	}

	/// <summary>
	/// Blue when fit is true, red when it is false.
	/// </summary>
	public static UISprite PositionBg(this UISprite sprite, bool fit)
	{
		sprite.spriteName = ((!fit) ? "bg_red_alpha70" : "bg_blue_alpha70");
		return sprite;
	}

	/// <summary>
	/// hasSkill selects "_01", and no skill selects "_02".
	/// </summary>
	public static UISprite SkillFrame(this UISprite sprite, bool hasSkill)
	{
		sprite.spriteName = ((!hasSkill) ? "com_item_bg_02" : "com_item_bg_01");
		return sprite;
	}

	/// <summary>
	/// Enabled state and normal sprite are set independently, so a selected button can still be
	/// disabled.
	/// </summary>
	public static UIButton FilterButton(this UIButton button, bool active, bool selected)
	{
		button.isEnabled = active;
		button.normalSprite = (selected ? "btn_com_on" : "btn_com_off");
		return button;
	}

	/// <summary>
	/// Reuses the button's own pressedSprite when selected and its disabledSprite otherwise, so
	/// both must already be set on the button.
	/// </summary>
	public static UIButton FilterButton2(this UIButton button, bool active, bool selected)
	{
		button.isEnabled = active;
		button.normalSprite = ((!selected) ? button.disabledSprite : button.pressedSprite);
		return button;
	}

	/// <summary>
	/// Starts from notice_01, so NOTICE and any unlisted ticker type get the same tag. GET_UR and
	/// GET_SSR share notice_02.
	/// </summary>
	public static UISprite TickerTag(this UISprite sprite, TickerType tickerType)
	{
		string spriteName = "main_top_ticker_notice_01";
		switch (tickerType)
		{
		case TickerType.NOTICE:
			spriteName = "main_top_ticker_notice_01";
			break;
		case TickerType.GET_UR:
		case TickerType.GET_SSR:
			spriteName = "main_top_ticker_notice_02";
			break;
		case TickerType.PVP_INVITED_USER:
			spriteName = "pvp_ticker_notice";
			break;
		}
		sprite.spriteName = spriteName;
		sprite.MakePixelPerfect();
		return sprite;
	}

	public static UISprite Season(this UISprite sprite, PlayerOrigin playerOrigin)
	{
		sprite.spriteName = playerOrigin.season.GetSprite();
		return sprite;
	}

	/// <summary>
	/// "D2" pads to at least two digits. For example, 3 gives "ranknum_03" and 12 gives
	/// "ranknum_12", while 100 gives "ranknum_100" and -3 gives "ranknum_-03".
	/// </summary>
	public static UISprite RankGrade(this UISprite sprite, int grade)
	{
		sprite.spriteName = "ranknum_" + grade.ToString("D2");
		sprite.MakePixelPerfect();
		return sprite;
	}

	public static UISprite TableTitleBG(this UISprite sprite, bool myTeam)
	{
		sprite.spriteName = (myTeam ? "bg_blue_grad_01" : "bg_red_grad_01");
		return sprite;
	}

	/// <summary>
	/// countZero picks alpha10 over alpha5, and myTeam picks blue over red.
	/// </summary>
	public static UISprite TableIndexBG(this UISprite sprite, bool myTeam, bool countZero)
	{
		if (myTeam)
		{
			sprite.spriteName = (countZero ? "bg_blue_alpha10" : "bg_blue_alpha5");
		}
		else
		{
			sprite.spriteName = (countZero ? "bg_red_alpha10" : "bg_red_alpha5");
		}
		return sprite;
	}

	public static UISprite AutoPlayToggle(this UISprite sprite, bool isAutoOn)
	{
		sprite.spriteName = (isAutoOn ? "mini_btn_autoplay_on" : "mini_btn_autoplay_off");
		return sprite;
	}

	/// <summary>
	/// The three color methods differ only in prefix and never resize the widget.
	/// </summary>
	public static UISprite TeamColorBar(this UISprite sprite, TeamOrigin originalTeam)
	{
		sprite.spriteName = $"team_color_bar_{originalTeam.GetSpriteName()}";
		return sprite;
	}

	public static UISprite TeamColorTop(this UISprite sprite, TeamOrigin originalTeam)
	{
		sprite.spriteName = $"team_color_top_{originalTeam.GetSpriteName()}";
		return sprite;
	}

	public static UISprite TeamColorBottom(this UISprite sprite, TeamOrigin originalTeam)
	{
		sprite.spriteName = $"team_color_bottom_{originalTeam.GetSpriteName()}";
		return sprite;
	}

	/// <summary>
	/// Enum ToString gives the member name, or the digits of the value when no member matches.
	/// </summary>
	public static UISprite PositionGradeRank(this UISprite sprite, PositionGrade positionGrade)
	{
		sprite.spriteName = $"position_rank_{positionGrade.ToString()}";
		return sprite;
	}

	public static UISprite LimitBreakTicket(this UISprite sprite, PlayerGrade grade)
	{
		sprite.spriteName = $"ticket_{grade.GetCode()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// The name follows the same pattern with the "oder_skill_grade_" prefix.
	/// </summary>
	public static UISprite LineupSkillGrade(this UISprite sprite, LineupSkillGrade grade)
	{
		sprite.spriteName = $"oder_skill_grade_{grade.ToString()}";
		sprite.MakePixelPerfect();
		return sprite;
	}

	public static UISprite OF_OperationBuffIcon(this UISprite sprite, LeagueOperationType type)
	{
		sprite.spriteName = type.GetSpriteName();
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Matches the three ItemId constants and the literal 10005. Any other id sets an empty sprite
	/// name before the resize.
	/// </summary>
	public static UISprite CurrencyItemIcon(this UISprite sprite, int id)
	{
		switch (id)
		{
		case ItemId.GOLD:
			sprite.spriteName = "main_coin_icon";
			break;
		case ItemId.DIA:
			sprite.spriteName = "main_dia_icon";
			break;
		case ItemId.BALL:
			sprite.spriteName = "main_ball_icon";
			break;
		case 10005:
			sprite.spriteName = "iconMain_eventCoin";
			break;
		default:
			sprite.spriteName = string.Empty;
			break;
		}
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Same ids as CurrencyItemIcon mapped to larger images, with the same empty-name default.
	/// </summary>
	public static UISprite ChargeCompleteCurrencyItemIcon(this UISprite sprite, int id)
	{
		switch (id)
		{
		case ItemId.GOLD:
			sprite.spriteName = "gold_img_01";
			break;
		case ItemId.DIA:
			sprite.spriteName = "dia_img_00";
			break;
		case ItemId.BALL:
			sprite.spriteName = "ball_img_01";
			break;
		case 10005:
			sprite.spriteName = "eventcoin_image_00";
			break;
		default:
			sprite.spriteName = string.Empty;
			break;
		}
		sprite.MakePixelPerfect();
		return sprite;
	}

	/// <summary>
	/// Sprite-atlas form. TextureStyles has a method with the same name that loads the frame from
	/// Resources into a UITexture.
	/// </summary>
	public static UISprite LoadSmallCardTeamFrame(this UISprite sprite, TeamOrigin teamOrigin)
	{
		sprite.spriteName = $"Minicard_teamcolor_{teamOrigin.GetSpriteName()}";
		sprite.MakePixelPerfect();
		return sprite;
	}
}
