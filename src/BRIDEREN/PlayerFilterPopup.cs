/*
 * Lets the user edit a PlayerFilter with toggle buttons for season, grade, team, position, lineup
 * and lock state, and level, and returns the edited filter when the popup closes with OK. Open
 * stores a copy of the filter, an optional availableValues filter and a flag for the lineup
 * buttons. OnFirstShow wires every button once; OnShow decides which buttons can be pressed; the
 * UpdateButtons methods repaint on states, arrow tints and the Reset button from the filter. Each
 * click handler changes one group of the filter and repaints only that group plus the Reset
 * button. In every group an empty list means no restriction and lights All; for grade, team,
 * position, lineup and level, choosing every value folds the group back to empty.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerFilterPopup : NGUIPopup
    {
        /// <summary>
        /// Working copy changed by the click handlers, read by every UpdateButtons method and
        /// handed back as ResultParam on OK.
        /// </summary>
        private PlayerFilter filter;
        /// <summary>
        /// Optional limits on which value buttons can be pressed. When it is null, everything is
        /// enabled. A null list inside it disables that whole group, and an empty list leaves that
        /// group's buttons in their current state.
        /// </summary>
        private PlayerFilter availableValues;
        /// <summary>
        /// Enables the None, LineupAll and ExcludeLocked buttons; that group's All button is not
        /// affected by it.
        /// </summary>
        private bool lineupFilterEnabled;

        /// <summary>
        /// Starts from a fresh PlayerFilter of filterType and forwards to the other overload.
        /// </summary>
        public PopupState<PlayerFilter> Open(PlayerFilterType filterType,
                                                        PlayerFilter availableValues = null,
                                                        bool lineupFilterEnabled = false)
        {
            return Open(new PlayerFilter(filterType), availableValues, lineupFilterEnabled);
        }

        public PopupState<PlayerFilter> Open(PlayerFilter filter,
                                             PlayerFilter availableValues = null,
                                             bool lineupFilterEnabled = false)
        {
            // The handlers change this copy, and it becomes the result only on OK.
            this.filter = filter.Copy();
            this.availableValues = availableValues;
            this.lineupFilterEnabled = lineupFilterEnabled;

            // OnShow and OnRender_Team read availableValues and lineupFilterEnabled, so they are
            // assigned before the popup is shown.
            return ShowPopup<PlayerFilter>();
        }

        protected override void OnFirstShow()
        {
            // Buttons are wired here so each one gets its handlers once. Each group reuses one
            // EventDelegate bound to its handler by method name. Renaming a handler breaks that
            // binding without a compile error, and parameters[0] only exists because each handler
            // takes one argument.
            EventDelegate.Add(Find<UIButton>("Info/ResetBtn").onClick, OnClick_ResetBtn);
            EventDelegate ed;
            EventDelegate.Parameter param;

            // 年度
            ed = new EventDelegate(this, "OnClick_Season");
            // A null value on an All button reaches the handler as a nullable with no value, which
            // the handler reads as clearing that group.
            param = new EventDelegate.Parameter();
            param.value = null;
            param.expectedType = typeof(Season);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/Season/All").onClick, ed);
            // A new Parameter object is made for each button and put into parameters[0] before
            // each Add, so every registered delegate keeps its own value instead of sharing the
            // last one.
            param = new EventDelegate.Parameter();
            param.value = Season.Y2019_S1;
            param.expectedType = typeof(Season);
            ed.parameters[0] = param;
            // Only the Y2019_S1 season gets a button; OnShow and UpdateButtons_Season also handle
            // only this season.
            EventDelegate.Add(Find<UIButton>("Info/Season/{0}", Season.Y2019_S1.ToString()).onClick, ed);

            // グレード
            ed = new EventDelegate(this, "OnClick_Grade");
            // Grade buttons are looked up by GetCode(), so every PlayerGrade value needs a child
            // named by its code or Find fails for it.
            param = new EventDelegate.Parameter();
            param.value = null;
            param.expectedType = typeof(PlayerGrade);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/Grade/All").onClick, ed);
            foreach(PlayerGrade playerGrade in Enum.GetValues(typeof(PlayerGrade)))
            {
                param = new EventDelegate.Parameter();
                param.value = playerGrade;
                param.expectedType = typeof(PlayerGrade);
                ed.parameters[0] = param;
                EventDelegate.Add(Find<UIButton>("Info/Grade/{0}", playerGrade.GetCode()).onClick, ed);
            }

            // 球団
            var teamGrid = Find<DataGridPanel>("Info/List/Scroll/Table/Team/Bg/Container/TeamGrid");
            // Team buttons are grid cells, not fixed children. Clicks arrive through the grid's
            // OnClick as a DataEventSource, and OnRender_Team sets each cell's logos and
            // clickability.
            teamGrid.RenderItem = OnRender_Team;
            teamGrid.AddChildEventListener(new DataEvents
            {
                OnClick = OnClick_Team,
            });
            // Every TeamOrigin value becomes a cell, ordered by GetSortOrder rather than by enum
            // order.
            var products = new List<TeamOrigin>();
            foreach (TeamOrigin teamOrigin in Enum.GetValues(typeof(TeamOrigin)))
            {
                products.Add(teamOrigin);
            }
            products.Sort((x, y) => x.GetSortOrder().CompareTo(y.GetSortOrder()));
            Find<DataHolder>("Info/List/Scroll/Table/Team/Bg/Container/TeamGrid").Data = products;
            // The team All button shares OnClick_Team; its null DataEventSource tells the handler
            // to clear the teams list.
            ed = new EventDelegate(this, "OnClick_Team");
            param = new EventDelegate.Parameter();
            param.value = null;
            param.expectedType = typeof(DataEventSource);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/Team/Bg/Container/All").onClick, ed);

            // 守備位置
            ed = new EventDelegate(this, "OnClick_Position");
            // Position.NULL gets no button here, and it is skipped everywhere positions are
            // enumerated.
            param = new EventDelegate.Parameter();
            param.value = null;
            param.expectedType = typeof(Position);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/Position/Bg/Container/All").onClick, ed);
            // Position buttons are found by the enum value's ToString name.
            foreach (Position position in Enum.GetValues(typeof(Position)))
            {
                if (position == Position.NULL)
                {
                    continue;
                }
                param = new EventDelegate.Parameter();
                param.value = position;
                param.expectedType = typeof(Position);
                ed.parameters[0] = param;
                EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/Position/Bg/Container/{0}", position.ToString()).onClick, ed);
            }

            // 所持選手
            ed = new EventDelegate(this, "OnClick_PlayerRegistration");
            // This group passes string keys rather than enum values, because its buttons act on
            // both lineupTypes and excludeLocked. OnClick_PlayerRegistration switches on these
            // same strings, so both places must change together.
            param = new EventDelegate.Parameter();
            param.value = "All";
            param.expectedType = typeof(string);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/All").onClick, ed);
            param = new EventDelegate.Parameter();
            param.value = "None";
            param.expectedType = typeof(string);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/None").onClick, ed);
            param = new EventDelegate.Parameter();
            param.value = "LineupAll";
            param.expectedType = typeof(string);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/LineupAll").onClick, ed);
            param = new EventDelegate.Parameter();
            param.value = "ExcludeLocked";
            param.expectedType = typeof(string);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/ExcludeLocked").onClick, ed);

            // 選手レベル
            ed = new EventDelegate(this, "OnClick_Level");
            // Level buttons follow the same pattern as grades, but they are named by ToString
            // rather than by a code.
            param = new EventDelegate.Parameter();
            param.value = null;
            param.expectedType = typeof(LevelFilterType);
            ed.parameters[0] = param;
            EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/Level/Bg/Container/All").onClick, ed);
            foreach (LevelFilterType levelType in Enum.GetValues(typeof(LevelFilterType)))
            {
                param = new EventDelegate.Parameter();
                param.value = levelType;
                param.expectedType = typeof(LevelFilterType);
                ed.parameters[0] = param;
                EventDelegate.Add(Find<UIButton>("Info/List/Scroll/Table/Level/Bg/Container/{0}", levelType.ToString()).onClick, ed);
            }
        }

        protected override void OnShow()
        {
            // With availableValues set, each group follows one rule. A null list disables all of
            // its value buttons, a non-empty list enables only the values it contains, and an
            // empty list matches neither branch and changes nothing. All buttons are never touched
            // here.
            if (availableValues != null)
            {
                // Season labels are written on both the on and off child, in every branch, for the
                // one Y2019_S1 button.
                if (availableValues.seasons == null)
                {
                    foreach (Season season in Enum.GetValues(typeof(Season)))
                    {
                        if (season != Season.Y2019_S1)
                        {
                            continue;
                        }
                        Find<UILabel>("Info/Season/{0}/on/Label", season.ToString()).text = season.GetText();
                        Find<UILabel>("Info/Season/{0}/off/Label", season.ToString()).text = season.GetText();
                        Find<UIButton>("Info/Season/{0}", season.ToString()).isEnabled = false;
                    }
                }
                else if (availableValues.seasons.Count > 0)
                {
                    foreach (Season season in Enum.GetValues(typeof(Season)))
                    {
                        if (season != Season.Y2019_S1)
                        {
                            continue;
                        }
                        Find<UILabel>("Info/Season/{0}/on/Label", season.ToString()).text = season.GetText();
                        Find<UILabel>("Info/Season/{0}/off/Label", season.ToString()).text = season.GetText();
                        // E.g. seasons {Y2019_S1} enables that button, while a non-empty list
                        // without it disables the button.
                        Find<UIButton>("Info/Season/{0}", season.ToString()).isEnabled = availableValues.seasons.Contains(season);
                    }
                }

                if (availableValues.grades == null)
                {
                    foreach (PlayerGrade playerGrade in Enum.GetValues(typeof(PlayerGrade)))
                    {
                        Find<UIButton>("Info/Grade/{0}", playerGrade.GetCode()).isEnabled = false;
                    }
                }
                else if (availableValues.grades.Count > 0)
                {
                    foreach (PlayerGrade playerGrade in Enum.GetValues(typeof(PlayerGrade)))
                    {
                        Find<UIButton>("Info/Grade/{0}", playerGrade.GetCode()).isEnabled = availableValues.grades.Contains(playerGrade);
                    }
                }

                // NULL is skipped, as it has no button.
                if (availableValues.positions == null)
                {
                    foreach (Position position in Enum.GetValues(typeof(Position)))
                    {
                        if (position == Position.NULL)
                        {
                            continue;
                        }
                        Find<UIButton>("Info/List/Scroll/Table/Position/Bg/Container/{0}", position.ToString()).isEnabled = false;
                    }
                }
                else if (availableValues.positions.Count > 0)
                {
                    foreach (Position position in Enum.GetValues(typeof(Position)))
                    {
                        if (position == Position.NULL)
                        {
                            continue;
                        }
                        Find<UIButton>("Info/List/Scroll/Table/Position/Bg/Container/{0}", position.ToString()).isEnabled = availableValues.positions.Contains(position);
                    }
                }

                if (availableValues.levelTypes == null)
                {
                    foreach (LevelFilterType levelType in Enum.GetValues(typeof(LevelFilterType)))
                    {
                        Find<UIButton>("Info/List/Scroll/Table/Level/Bg/Container/{0}", levelType.ToString()).isEnabled = false;
                    }
                }
                else if (availableValues.levelTypes.Count > 0)
                {
                    foreach (LevelFilterType levelType in Enum.GetValues(typeof(LevelFilterType)))
                    {
                        Find<UIButton>("Info/List/Scroll/Table/Level/Bg/Container/{0}", levelType.ToString()).isEnabled = availableValues.levelTypes.Contains(levelType);
                    }
                }
            }
            else
            {
                // Without availableValues every value button is enabled, which also undoes any
                // disabling left from an earlier show.
                foreach (Season season in Enum.GetValues(typeof(Season)))
                {
                    if (season != Season.Y2019_S1)
                    {
                        continue;
                    }
                    Find<UILabel>("Info/Season/{0}/on/Label", season.ToString()).text = season.GetText();
                    Find<UILabel>("Info/Season/{0}/off/Label", season.ToString()).text = season.GetText();
                    Find<UIButton>("Info/Season/{0}", season.ToString()).isEnabled = true;
                }

                foreach (PlayerGrade playerGrade in Enum.GetValues(typeof(PlayerGrade)))
                {
                    Find<UIButton>("Info/Grade/{0}", playerGrade.GetCode()).isEnabled = true;
                }

                foreach (Position position in Enum.GetValues(typeof(Position)))
                {
                    if (position == Position.NULL)
                    {
                        continue;
                    }
                    Find<UIButton>("Info/List/Scroll/Table/Position/Bg/Container/{0}", position.ToString()).isEnabled = true;
                }

                foreach (LevelFilterType levelType in Enum.GetValues(typeof(LevelFilterType)))
                {
                    Find<UIButton>("Info/List/Scroll/Table/Level/Bg/Container/{0}", levelType.ToString()).isEnabled = true;
                }
            }

            // These three buttons depend only on lineupFilterEnabled, whatever availableValues
            // holds.
            Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/None").isEnabled = lineupFilterEnabled;
            Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/LineupAll").isEnabled = lineupFilterEnabled;
            Find<UIButton>("Info/List/Scroll/Table/PlayerRegistration/Bg/Container/ExcludeLocked").isEnabled = lineupFilterEnabled;

            // Runs after enablement so the on states match the filter each time the popup is
            // shown.
            UpdateButtons();
        }

        private void Reset()
        {
            // Clears every group at once. SetState_ResetBtn, reached through UpdateButtons, then
            // recomputes the Reset button from IsDefault.
            filter.Reset();
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Repaints every group; each click handler instead calls only its own group's update
            // plus SetState_ResetBtn.
            UpdateButtons_Season();
            UpdateButtons_Grade();
            UpdateButtons_Team();
            UpdateButtons_Position();
            UpdateButtons_PlayerRegistration();
            UpdateButtons_Level();
            SetState_ResetBtn();
        }

        private void UpdateButtons_Season()
        {
            var go = Find("Info/Season");
            // All is lit exactly when no season is chosen, matching the rule that an empty list
            // means no restriction.
            UIUtils.Find(go, "All/on").SetActive(filter.seasons.Count == 0);

            foreach (Season season in Enum.GetValues(typeof(Season)))
            {
                if (season != Season.Y2019_S1)
                {
                    continue;
                }
                // The Count > 0 check keeps value buttons dark whenever All is lit.
                UIUtils.Find(go, "{0}/on", season.ToString()).SetActive(filter.seasons.Count > 0 && filter.seasons.Contains(season));
            }
        }

        private void UpdateButtons_Grade()
        {
            var go = Find("Info/Grade");
            UIUtils.Find(go, "All/on").SetActive(filter.grades.Count == 0);

            foreach (PlayerGrade playerGrade in Enum.GetValues(typeof(PlayerGrade)))
            {
                UIUtils.Find(go, "{0}/on", playerGrade.GetCode()).SetActive(filter.grades.Count > 0 && filter.grades.Contains(playerGrade));
            }
        }

        private void UpdateButtons_Team()
        {
            var go = Find("Info/List/Scroll/Table/Team/Bg");
            UIUtils.Find(go, "Container/All/on").SetActive(filter.teams.Count == 0);
            // Redraw runs OnRedraw_Team over the existing cells. That only toggles each cell's on
            // sprite and leaves logos and colliders as OnRender_Team set them.
            UIUtils.Find<DataGridPanel>(go, "Container/TeamGrid").Redraw(OnRedraw_Team);
            // The Arrow sprite is tinted (96,255,0) while the group restricts anything and
            // (154,154,154) while it does not; the other groups use the same two tints.
            UIUtils.Find<UISprite>(go, "Arrow").color = filter.teams.Count > 0
                ? new Color32(96, 255, 0, 255)
                : new Color32(154, 154, 154, 255);
        }

        private void UpdateButtons_Position()
        {
            var go = Find("Info/List/Scroll/Table/Position/Bg/Container");
            UIUtils.Find(go, "All/on").SetActive(filter.positions.Count == 0);

            foreach (Position position in Enum.GetValues(typeof(Position)))
            {
                if (position == Position.NULL)
                {
                    continue;
                }
                UIUtils.Find(go, "{0}/on", position.ToString()).SetActive(filter.positions.Count > 0 && filter.positions.Contains(position));
            }

            Find<UISprite>("Info/List/Scroll/Table/Position/Bg/Arrow").color = filter.positions.Count > 0
                ? new Color32(96, 255, 0, 255)
                : new Color32(154, 154, 154, 255);
        }

        private void UpdateButtons_PlayerRegistration()
        {
            var go = Find("Info/List/Scroll/Table/PlayerRegistration/Bg/Container");

            // All is lit only when no lineup type is chosen and ExcludeLocked is off, the same
            // test that picks the grey arrow below.
            if (filter.lineupTypes.Count == 0 &&
                !filter.excludeLocked)
            {
                UIUtils.Find(go, "All/on").SetActive(true);
                UIUtils.Find(go, "None/on").SetActive(false);
                UIUtils.Find(go, "LineupAll/on").SetActive(false);
                UIUtils.Find(go, "ExcludeLocked/on").SetActive(false);
            }
            else
            {
                UIUtils.Find(go, "All/on").SetActive(false);

                if (filter.lineupTypes.Count > 0)
                {
                    // LineupAll is lit as soon as any non-NONE lineup type is present, and NONE
                    // drives only the None button. E.g. lineupTypes {NONE} lights None but not
                    // LineupAll.
                    var isAllSelectedLineup = false;
                    UIUtils.Find(go, "None/on").SetActive(filter.lineupTypes.Contains(LineupType.NONE));

                    foreach (LineupType lineupType in Enum.GetValues(typeof(LineupType)))
                    {
                        if (lineupType == LineupType.NONE)
                        {
                            continue;
                        }

                        if (filter.lineupTypes.Contains(lineupType))
                        {
                            isAllSelectedLineup = true;
                            break;
                        }
                    }
                    UIUtils.Find(go, "LineupAll/on").SetActive(isAllSelectedLineup);
                }
                else
                {
                    UIUtils.Find(go, "None/on").SetActive(false);
                    UIUtils.Find(go, "LineupAll/on").SetActive(false);
                }
                // ExcludeLocked is shown on its own, whatever the lineup types are.
                UIUtils.Find(go, "ExcludeLocked/on").SetActive(filter.excludeLocked);
            }

            Find<UISprite>("Info/List/Scroll/Table/PlayerRegistration/Bg/Arrow").color = (filter.lineupTypes.Count == 0 && !filter.excludeLocked)
                ? new Color32(154, 154, 154, 255)
                : new Color32(96, 255, 0, 255);
        }

        private void UpdateButtons_Level()
        {
            var go = Find("Info/List/Scroll/Table/Level/Bg/Container");
            // Same pattern as seasons and grades: All when empty, and value buttons lit only when
            // listed.
            UIUtils.Find(go, "All/on").SetActive(filter.levelTypes.Count == 0);

            foreach (LevelFilterType levelType in Enum.GetValues(typeof(LevelFilterType)))
            {
                UIUtils.Find(go, "{0}/on", levelType.ToString()).SetActive(filter.levelTypes.Count > 0 && filter.levelTypes.Contains(levelType));
            }

            Find<UISprite>("Info/List/Scroll/Table/Level/Bg/Arrow").color = filter.levelTypes.Count > 0
                ? new Color32(96, 255, 0, 255)
                : new Color32(154, 154, 154, 255);
        }

        private void SetState_ResetBtn()
        {
            // Reset can be pressed only while PlayerFilter.IsDefault reports a non-default filter.
            // Every handler calls this after changing its group, so the button tracks each click.
            Find<UIButton>("Info/ResetBtn").isEnabled = !filter.IsDefault;
        }

        private bool IsAllSelected_Grade()
        {
            // Every PlayerGrade value must be present. It is called right after an add, so picking
            // the last missing grade folds the list back to empty.
            foreach (PlayerGrade playerGrade in Enum.GetValues(typeof(PlayerGrade)))
            {
                if (!filter.grades.Contains(playerGrade))
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsAllSelected_Team()
        {
            // Covers every TeamOrigin value, the same set the team grid shows.
            foreach (TeamOrigin teamOrigin in Enum.GetValues(typeof(TeamOrigin)))
            {
                if (!filter.teams.Contains(teamOrigin))
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsAllSelected_Position()
        {
            // NULL is skipped, so choosing every real position is enough to return true.
            foreach (Position position in Enum.GetValues(typeof(Position)))
            {
                if (position == Position.NULL)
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

        private bool IsAllSelected_PlayerRegistration()
        {
            // True only when every LineupType, NONE included, is chosen and excludeLocked is on.
            // OnClick_PlayerRegistration then returns the group to All.
            foreach (LineupType lineupType in Enum.GetValues(typeof(LineupType)))
            {
                if (!filter.lineupTypes.Contains(lineupType))
                {
                    return false;
                }
            }
            if (!filter.excludeLocked)
            {
                return false;
            }

            return true;
        }

        private bool IsAllSelected_LevelType()
        {
            // Every LevelFilterType value must be present, the same set of buttons wired in
            // OnFirstShow.
            foreach (LevelFilterType levelFilterType in Enum.GetValues(typeof(LevelFilterType)))
            {
                if (!filter.levelTypes.Contains(levelFilterType))
                {
                    return false;
                }
            }
            return true;
        }

        private void OnRender_Team(GameObject go, object value)
        {
            var teamOrigin = (TeamOrigin)value;
            // Team clickability follows the same null, empty and contains rules as OnShow, applied
            // per cell through its BoxCollider. With an empty teams list the collider keeps its
            // current state.
            if (availableValues != null)
            {
                if (availableValues.teams == null)
                {
                    UIUtils.Find<BoxCollider>(go, string.Empty).enabled = false;
                }
                else if (availableValues.teams.Count > 0)
                {
                    UIUtils.Find<BoxCollider>(go, string.Empty).enabled = availableValues.teams.Contains(teamOrigin);
                }
            }
            else
            {
                UIUtils.Find<BoxCollider>(go, string.Empty).enabled = true;
            }

            // The on and off sprites both get the team logo, so only which one is active shows the
            // selection.
            UIUtils.Find<UISprite>(go, "on").SmallTeamLogo(teamOrigin, true);
            UIUtils.Find<UISprite>(go, "off").SmallTeamLogo(teamOrigin, true);
            UIUtils.Find(go, "on").SetActive(filter.teams.Count > 0 && filter.teams.Contains(teamOrigin));
        }

        private void OnRedraw_Team(GameObject go, object value)
        {
            var teamOrigin = (TeamOrigin)value;
            // Only the on state is refreshed; logos and colliders stay as OnRender_Team set them.
            UIUtils.Find(go, "on").SetActive(filter.teams.Count > 0 && filter.teams.Contains(teamOrigin));
        }

        protected override void OnResult(PopupResults result)
        {
            // Only OK hands back the edited filter; any other result leaves ResultParam untouched.
            if (result == PopupResults.OK)
            {
                state.ResultParam = filter;
            }
            base.OnResult(result);
        }

        private void OnClick_ResetBtn()
        {
            Reset();
        }

        private void OnClick_Season(Season? season)
        {
            // All clears the seasons only if some are set, and a value toggles in or out. Unlike
            // the other groups, adding a season is never folded back to All.
            if (!season.HasValue)
            {
                if (filter.seasons.Count > 0)
                {
                    filter.ResetSeason();
                }
            }
            else
            {
                if (!filter.seasons.Contains(season.Value))
                {
                    filter.seasons.Add(season.Value);
                }
                else
                {
                    filter.seasons.Remove(season.Value);
                }
            }
            UpdateButtons_Season();
            SetState_ResetBtn();
        }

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
                // After an add, a full set is folded back to empty. E.g. if PlayerGrade had three
                // values and two were chosen, clicking the third empties grades, so All lights
                // instead of three buttons.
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

        private void OnClick_Team(DataEventSource source)
        {
            // A null source comes from the All button, wired with a null parameter in OnFirstShow.
            if (source == null)
            {
                if (filter.teams.Count > 0)
                {
                    filter.ResetTeams();
                }
            }
            else
            {
                // Grid cells are DataHolders whose Data is the TeamOrigin placed in the grid's
                // list, so the cast relies on that grid data.
                var holder = source as DataHolder;
                var teamOrigin = (TeamOrigin)holder.Data;
                if (!filter.teams.Contains(teamOrigin))
                {
                    filter.teams.Add(teamOrigin);
                    if (IsAllSelected_Team())
                    {
                        filter.ResetTeams();
                    }
                }
                else
                {
                    filter.teams.Remove(teamOrigin);
                }
            }
            UpdateButtons_Team();
            SetState_ResetBtn();
        }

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
                // Works like grades, but the full-set check ignores Position.NULL.
                if (!filter.positions.Contains(position.Value))
                {
                    filter.positions.Add(position.Value);
                    if (IsAllSelected_Position())
                    {
                        filter.ResetPositions();
                    }
                }
                else
                {
                    filter.positions.Remove(position.Value);
                }
            }
            UpdateButtons_Position();
            SetState_ResetBtn();
        }

        private void OnClick_PlayerRegistration(string path)
        {
            switch (path)
            {
                // All clears both parts of this group: the lineup types and the excludeLocked
                // flag.
                case "All":
                    filter.ResetLineupTypes();
                    filter.ResetExcludeLocked();
                    break;

                case "None":
                    {
                        // None toggles only LineupType.NONE and leaves the other lineup types
                        // alone.
                        if (!filter.lineupTypes.Contains(LineupType.NONE))
                        {
                            filter.lineupTypes.Add(LineupType.NONE);
                        }
                        else
                        {
                            filter.lineupTypes.Remove(LineupType.NONE);
                        }
                        break;
                    }

                case "LineupAll":
                    {
                        // LineupAll flips each non-NONE type on its own, removing those present
                        // and adding those absent. E.g. with non-NONE types A and B and {A}
                        // chosen, one click leaves {B}.
                        foreach (LineupType lineupType in Enum.GetValues(typeof(LineupType)))
                        {
                            if (lineupType == LineupType.NONE)
                            {
                                continue;
                            }

                            if (!filter.lineupTypes.Contains(lineupType))
                            {
                                filter.lineupTypes.Add(lineupType);
                            }
                            else
                            {
                                filter.lineupTypes.Remove(lineupType);
                            }
                        }
                        break;
                    }

                case "ExcludeLocked":
                    // ExcludeLocked is a plain toggle, independent of the lineup types.
                    filter.excludeLocked = !filter.excludeLocked;
                    break;
            }

            // All is excluded because it has already reset. E.g. with every lineup type present,
            // turning ExcludeLocked on makes the full-set check true, and the group returns to
            // All.
            if (path != "All" && IsAllSelected_PlayerRegistration())
            {
                filter.ResetLineupTypes();
                filter.ResetExcludeLocked();
            }
            UpdateButtons_PlayerRegistration();
            SetState_ResetBtn();
        }

        private void OnClick_Level(LevelFilterType? levelFilterType)
        {
            if (!levelFilterType.HasValue)
            {
                if (filter.levelTypes.Count > 0)
                {
                    filter.ResetLevelTypes();
                }
            }
            else
            {
                // Adding the last missing level folds the list back to empty, as with grades;
                // removing never triggers the fold.
                if (!filter.levelTypes.Contains(levelFilterType.Value))
                {
                    filter.levelTypes.Add(levelFilterType.Value);

                    if (IsAllSelected_LevelType())
                    {
                        filter.ResetLevelTypes();
                    }
                }
                else
                {
                    filter.levelTypes.Remove(levelFilterType.Value);
                }
            }
            UpdateButtons_Level();
            SetState_ResetBtn();
        }
    }
}
