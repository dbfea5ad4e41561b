/*
 * A filter popup for a player album. It works on a private copy of a PlayerFilter_Album, so the
 * caller's filter stays unchanged until the user presses OK, and then it returns the edited copy
 * as the popup result. OnFirstShow wires each season, grade, card-type and position button to a
 * click handler that takes one argument. Each handler changes one set in the filter, refreshes
 * only that group's "on" markers and then re-checks the reset button. Across grades, card types
 * and positions, an empty set means "All", so choosing every option collapses back to empty.
 */
using UnityEngine;
using System;
using Valvador;

namespace BRIDEREN
{
	public class PlayerAlbumFilterPopup : NGUIPopup
	{
		private PlayerFilter_Album filter;

		public PopupState<PlayerFilter_Album> Open(PlayerFilterType filterType)
		{
			// Starts from a new filter built from the type alone, so the popup opens with whatever
			// that constructor puts in.
			return Open(new PlayerFilter_Album(filterType));
		}

		public PopupState<PlayerFilter_Album> Open(PlayerFilter_Album filter)
		{
			// PlayerFilter should not refer same class instance
			this.filter = filter.Copy();
			// The copy must be in place before ShowPopup, because OnShow and UpdateButtons read
			// the filter field right away.
			return ShowPopup<PlayerFilter_Album>();
		}

		protected override void OnFirstShow()
		{
			// One delegate per button group is reused. A new Parameter is built for each button
			// and set as its single argument before that button's Add call.
			EventDelegate ed;
			EventDelegate.Parameter p;

			// 초기화
			EventDelegate.Add(Find<UIButton>("Info/ResetBtn").onClick, OnClick_ResetBtn);

			// Season
			ed = new EventDelegate(this, "OnClick_Season");
			foreach (var season in Enum.GetValues(typeof(Season)) as Season[])
			{
				// Y2019_S1까지만 존재
				if(season != Season.Y2019_S1)
				{
					continue;
				}
				p = new EventDelegate.Parameter();
				p.value = season;
				p.expectedType = typeof(Season);
				ed.parameters[0] = p;
				// Only Y2019_S1 gets a click handler, and button names come from the enum member
				// name.
				EventDelegate.Add(Find<UIButton>("Info/Season/{0}", season.ToString()).onClick, ed);
			}

			// Grade
			ed = new EventDelegate(this, "OnClick_Grade");
			p = new EventDelegate.Parameter();
			// A null value reaches the handler as a null PlayerGrade?, which OnClick_Grade reads
			// as "All".
			p.value = null;
			p.expectedType = typeof(PlayerGrade);
			ed.parameters[0] = p;
			EventDelegate.Add(Find<UIButton>("Info/Grade/All").onClick, ed);

			foreach (var grade in Enum.GetValues(typeof(PlayerGrade)) as PlayerGrade[])
			{
				p = new EventDelegate.Parameter();
				p.value = grade;
				p.expectedType = typeof(PlayerGrade);
				ed.parameters[0] = p;
				// Grade buttons are named by PlayerGradeUtils.GetCode, not by the enum name.
				EventDelegate.Add(Find<UIButton>("Info/Grade/{0}", PlayerGradeUtils.GetCode(grade)).onClick, ed);
			}

			// CardType
			ed = new EventDelegate(this, "OnClick_CardType");
			p = new EventDelegate.Parameter();
			// Card-type buttons pass a string key, which OnClick_CardType matches with a switch.
			p.value = "All";
			p.expectedType = typeof(string);
			ed.parameters[0] = p;
			EventDelegate.Add(Find<UIButton>("Info/CardType/All").onClick, ed);

			p = new EventDelegate.Parameter();
			p.value = "Season";
			p.expectedType = typeof(string);
			ed.parameters[0] = p;
			EventDelegate.Add(Find<UIButton>("Info/CardType/Season").onClick, ed);

			p = new EventDelegate.Parameter();
			p.value = "Limited";
			p.expectedType = typeof(string);
			ed.parameters[0] = p;
			EventDelegate.Add(Find<UIButton>("Info/CardType/Limited").onClick, ed);

			// Position
			ed = new EventDelegate(this, "OnClick_Position");
			p = new EventDelegate.Parameter();
			p.value = null;
			p.expectedType = typeof(Position);
			ed.parameters[0] = p;
			EventDelegate.Add(Find<UIButton>("Info/Position/All").onClick, ed);

			foreach (var position in Enum.GetValues(typeof(Position)) as Position[])
			{
				if (position == Position.NULL)
				{
					continue;
				}
				p = new EventDelegate.Parameter();
				p.value = position;
				p.expectedType = typeof(Position);
				ed.parameters[0] = p;
				EventDelegate.Add(Find<UIButton>("Info/Position/{0}", position.ToString()).onClick, ed);
			}
		}

		protected override void OnShow()
		{
			// Y2019_S1까지만 존재
			foreach (var season in Enum.GetValues(typeof(Season)) as Season[])
			{
				if (season != Season.Y2019_S1)
				{
					continue;
				}
				// The Y2019_S1 season button is set disabled each time the popup is shown, after
				// OnFirstShow has bound it.
				Find<UIButton>("Info/Season/{0}", season.ToString()).isEnabled = false;
			}

			UpdateButtons();
		}

		private void Reset()
		{
			// Resets every set at once and then refreshes all groups, unlike the click handlers,
			// which refresh only one.
			filter.Reset();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			UpdateButtons_Season();
			UpdateButtons_Grade();
			UpdateButtons_CardType();
			UpdateButtons_Position();
			SetState_ResetBtn();
		}

		private void UpdateButtons_Season()
		{
			GameObject go = Find("Info/Season");
			// Y2019_S1까지만 존재
			foreach (var season in Enum.GetValues(typeof(Season)) as Season[])
			{
				if (season != Season.Y2019_S1)
				{
					continue;
				}
				UIUtils.Find<UILabel>(go, "{0}/on/Label", season.ToString()).text = SeasonUtils.GetText(season);
				UIUtils.Find<UILabel>(go, "{0}/off/Label", season.ToString()).text = SeasonUtils.GetText(season);
				UIUtils.Find(go, "{0}/on", season.ToString()).SetActive(filter.seasons.Count > 0 && filter.seasons.Contains(season));
			}
		}

		private void UpdateButtons_Grade()
		{
			GameObject go = Find("Info/Grade");
			// "All" lights only when the set is empty, which is the convention that means no grade
			// restriction.
			UIUtils.Find(go, "All/on").SetActive(filter.grades.Count == 0);
			foreach (var grade in Enum.GetValues(typeof(PlayerGrade)) as PlayerGrade[])
			{
				UIUtils.Find(go, "{0}/on", PlayerGradeUtils.GetCode(grade)).SetActive(filter.grades.Count > 0 && filter.grades.Contains(grade));
			}
		}

		private void UpdateButtons_Position()
		{
			GameObject go = Find("Info/Position");
			UIUtils.Find(go, "All/on").SetActive(filter.positions.Count == 0);
			foreach (var position in Enum.GetValues(typeof(Position)) as Position[])
			{
				if (position == Position.NULL)
				{
					continue;
				}
				UIUtils.Find(go, "{0}/on", position.ToString()).SetActive(filter.positions.Count > 0 && filter.positions.Contains(position));
			}
		}

		private void UpdateButtons_CardType()
		{
			GameObject go = Find("Info/CardType");
			if (filter.cardTypes.Count == 0)
			{
				UIUtils.Find(go, "All/on").SetActive(true);
				UIUtils.Find(go, "Season/on").SetActive(false);
				UIUtils.Find(go, "Limited/on").SetActive(false);
			}
			else
			{
				UIUtils.Find(go, "All/on").SetActive(false);
				// "Season" stands for CardType.NORMAL alone.
				UIUtils.Find(go, "Season/on").SetActive(filter.cardTypes.Contains(CardType.NORMAL));
				// "Limited" lights if any type other than NORMAL is present, even when only some
				// of them are.
				bool isLimited = false;
				foreach (var cardType in Enum.GetValues(typeof(CardType)) as CardType[])
				{
					if (cardType == CardType.NORMAL)
					{
						continue;
					}
					if (filter.cardTypes.Contains(cardType))
					{
						isLimited = true;
						break;
					}
				}
				UIUtils.Find(go, "Limited/on").SetActive(isLimited);
			}
		}

		private void SetState_ResetBtn()
		{
			// The reset button stays enabled while the filter differs from its default, as
			// IsDefault reports it.
			Find<UIButton>("Info/ResetBtn").isEnabled = !filter.IsDefault;
		}

		private bool IsAllSelected_Grade()
		{
			foreach (var grade in Enum.GetValues(typeof(PlayerGrade)) as PlayerGrade[])
			{
				if (!filter.grades.Contains(grade))
				{
					return false;
				}
			}
			return true;
		}

		private bool IsAllSelected_Position()
		{
			foreach (var position in Enum.GetValues(typeof(Position)) as Position[])
			{
				if(position == Position.NULL)
				{
					continue;
				}
				if (!filter.positions.Contains(position))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike the position check, this counts every card type, NORMAL included, so the set is
		/// full only once both Season and Limited are on.
		/// </summary>
		private bool IsAllSelected_CardType()
		{
			foreach (var cardType in Enum.GetValues(typeof(CardType)) as CardType[])
			{
				if (!filter.cardTypes.Contains(cardType))
				{
					return false;
				}
			}
			return true;
		}

		protected override void OnResult(PopupResults result)
		{
			// OK를 누르면 입력한 필터 정보 리턴
			if (result == PopupResults.OK)
			{
				// Only OK sets the result. Any other result leaves ResultParam untouched, so the
				// caller gets no filter back. It is set before base.OnResult runs.
				state.ResultParam = filter;
			}

			base.OnResult(result);
		}

		private void OnClick_ResetBtn()
		{
			Reset();
		}

		// Season
		private void OnClick_Season(Season? season)
		{
			// No season button passes null, so this branch runs only if something else calls the
			// handler with null.
			if (!season.HasValue)
			{
				if (filter.seasons.Count > 0)
				{
					filter.ResetSeason();
				}
			}
			else
			{
				// Seasons are single-select: a new season replaces the set, and clicking the one
				// already chosen changes nothing.
				if (!filter.seasons.Contains(season.Value))
				{
					filter.seasons.Clear();
					filter.seasons.Add(season.Value);
				}
			}

			UpdateButtons_Season();
			SetState_ResetBtn();
		}

		// Grade
		private void OnClick_Grade(PlayerGrade? playerGrade)
		{
			if (!playerGrade.HasValue)
			{
				if (filter.grades.Count > 0)
				{
					filter.ResetGrades();
				}
			}
			else
			{
				// Grades toggle. If adding a grade makes the set hold every grade, it is emptied
				// back to "All". Removing the last grade also leaves it empty, so "All" lights
				// again.
				if (!filter.grades.Contains(playerGrade.Value))
				{
					filter.grades.Add(playerGrade.Value);
					if (IsAllSelected_Grade())
					{
						filter.ResetGrades();
					}
				}
				else
				{
					filter.grades.Remove(playerGrade.Value);
				}
			}

			UpdateButtons_Grade();
			SetState_ResetBtn();
		}

		private void OnClick_CardType(string path)
		{
			switch (path)
			{
				case "All":
					{
						filter.ResetCardTypes();
						break;
					}
				case "Season":
					{
						if (!filter.cardTypes.Contains(CardType.NORMAL))
						{
							filter.cardTypes.Add(CardType.NORMAL);
						}
						else
						{
							filter.cardTypes.Remove(CardType.NORMAL);
						}
						break;
					}
				case "Limited":
					{
						// Each type other than NORMAL is flipped on its own. From {NORMAL} one
						// click adds them all, and a second click removes them. A set holding only
						// some of them would have each one inverted.
						foreach (var cardType in Enum.GetValues(typeof(CardType)) as CardType[])
						{
							if (cardType == CardType.NORMAL)
							{
								continue;
							}
							if (!filter.cardTypes.Contains(cardType))
							{
								filter.cardTypes.Add(cardType);
							}
							else
							{
								filter.cardTypes.Remove(cardType);
							}
						}
						break;
					}
			}
			// For example, with Season on, turning Limited on fills every card type, so the set is
			// cleared and "All" shows. The "All" case is left out because it has just reset the
			// set.
			if (path != "All" && IsAllSelected_CardType())
			{
				filter.ResetCardTypes();
			}
			UpdateButtons_CardType();
			SetState_ResetBtn();
		}

		// Position
		private void OnClick_Position(Position? position)
		{
			if (!position.HasValue)
			{
				if (filter.positions.Count > 0)
				{
					filter.ResetPositions();
				}
			}
			else
			{
				if (!filter.positions.Contains(position.Value))
				{
					filter.positions.Add(position.Value);
					// Position.NULL never has a button, so the set counts as full once every other
					// position is in it. It is then reset to empty, which means "All".
					if (IsAllSelected_Position())
					{
						filter.ResetPositions();
					}
				}
				else
				{
					// Removing the only chosen position leaves the set empty, which
					// UpdateButtons_Position shows as "All".
					filter.positions.Remove(position.Value);
				}
			}

			UpdateButtons_Position();
			SetState_ResetBtn();
		}
	}
}
