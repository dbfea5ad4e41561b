namespace BRIDEREN
{
	using Valvador;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// 선수 카드 제네릭 리스트 클래스
	/// </summary>
	/// <remarks>
	/// 선수리스트 안 클라에서 처리되는 방식을 일치
	/// </remarks>
	public abstract class PlayerCardListView<T> : MonoBehaviour
	{
		[SerializeField]
		private DataPanel dataPanel;
		[SerializeField]
		private string countLocalization = string.Empty;
		[SerializeField]
		private UIButton filterButton;
		[SerializeField]
		private UIButton sortButton;
		[SerializeField]
		private UILabel countLabel;
		[SerializeField]
		private bool maxPlayerLocker = true;
		[SerializeField]
		private UILabel selectionLabel;
		[SerializeField]
		private string selectLocalization = string.Empty;
		[SerializeField]
		private int maxSelection = 1;
		/// <summary>
		/// 최대 갯수 초과됐을때 팝업 텍스트
		/// </summary>
		[SerializeField]
		private string maxSelectedLocalization = "common_Toast_MaxSelect";
		/// <summary>
		/// 같은 선택 리스트 선수 클릭시 해당 선수 제거
		/// </summary>
		[SerializeField]
		private bool bSameSelectRemove = true;

		protected List<T>	selections = new List<T>();
		protected List<T> players;
		[SerializeField]
		protected PlayerFilterType filterType;
		private bool awaked;
		private PlayerFilter filter;

		/// <summary>
		/// 선수 필터
		/// </summary>
		protected List<T> filterPlayers = new List<T>();

		/// <summary>
		/// 최대 선택 갯수
		/// </summary>
		public int MaxSelection { get { return maxSelection; } }

		/// <summary>
		/// 현재 선택된 선수 리스트
		/// </summary>
		public List<T> Selections {
			get {
				return selections;
			}
		}

		// 선수 리스트
		public List<T> Players
		{
			get
			{
				return players;
			}
			set
			{
				// Setting Players keeps the current filter, sort, selection and scroll position;
				// only Init with defaults clears them.
				Init(value, filterType, filter, sortOption, null, false, false);
			}
		}

		/// <summary>
		/// 현재 보이는 선수 리스트
		/// </summary>
		public List<T> FilterPlayers
		{
			get
			{
				return filterPlayers;
			}
		}

		/// <summary>
		/// 사용가능한 필터 값들의 목록. 필터 팝업을 띄울때 내부 리스트 컨트롤에 필터에 적용 가능한 속성값의 목록을 보내주기 위한 프로퍼티다.
		/// </summary>
		public PlayerFilter AvailableFilterValues { get; set; }

		// 필터
		public PlayerFilter Filter
		{
			get
			{
				return filter;
				}
				set
				{
					filter = value;
					// Order matters: the list is rebuilt before the scroll is reset so the reset
					// applies to the new contents.
					UpdateList();
					ResetPosition();
				UpdateFilterButton();
			}
		}

		private PlayerSortOption sortOption
		{
			get
			{
				PlayerSortOption value;
				string path = UIUtils.GetFullPath(transform);
				// Sort options are keyed by the full hierarchy path, so every list at the same
				// path shares one option, and it survives this object being destroyed and
				// recreated.
				return sortOptions.TryGetValue(path, out value) ? value : null;
			}
			set
			{
				// The static dictionary is never cleared, so a stored option persists for the
				// whole session.
				sortOptions[UIUtils.GetFullPath(transform)] = value;
			}
		}

		/// <summary>
		/// 정렬 속성
		/// </summary>
		public PlayerSortOption SortOption
		{
			get
			{
				return sortOption;
			}
			set
			{
				sortOption = value;
				UpdateList();
				ResetPosition();
				UpdateSortButton();
			}
		}

		/// <summary>
		/// 그려질 모습을 결정짓는 델리게이트. 컨트롤러 생성시에 지정하거나 나중에 지정하면 된다.
		/// </summary>
		public DataPanel.RenderItemDelegate RenderItem
		{
			get
			{
				return dataPanel.RenderItem;
			}
			set
			{
				dataPanel.RenderItem = value;
				dataPanel.Redraw();
			}
		}

		/// <summary>
		/// 선수 목록을 다시 그린다.
		/// </summary>
		public void Redraw(DataPanel.RenderItemDelegate render)
		{
			dataPanel.Redraw(render);
		}

		/// <summary>
		/// 선수 선택을 취소한다. 선택되었던 선수가 있었다면 선택을 취소하고 리스트를 갱신하고 OnChangeSelection 이벤트를 발생시킨다.
		/// </summary>
		public void ClearSelection()
		{
			if (0 < selections.Count)
			{
				selections.Clear();
				dataPanel.Redraw();
				FireOnChangeSelection();
			}
		}

		public void ClearSelection(T player)
		{
			if (selections.Remove(player))
			{
				dataPanel.Redraw();
				FireOnChangeSelection();
			}
		}

		/// <summary>
		/// 선수를 선택한다. 선택되지 않았던 선수를 선택한 경우 리스트를 갱신하고 OnChangeSelection 이벤트를 발생시킨다.
		/// </summary>
		public void SelectPlayer(T player)
		{
			if (selections.Contains(player))
			{ // 이미 선택된 선수라면 할 것 없음.
				return;
			}

			var container = dataPanel.GetComponent<DataHolder>();
			// Only players present in the currently shown data can be selected, so a filtered-out
			// player is silently ignored.
			var list = container.Data as List<T>;

			if (list != null && list.Contains(player))
			{ // 외부에서 가져온 선수 목록에 포함되어 있는 경우에만 선택으로 추가한다.
				selections.Add(player);
				dataPanel.Redraw();
				FireOnChangeSelection();
			}
		}

		public System.Action OnSelectionChange { get; set; }

		/// <summary>
		/// 선수 갱신
		/// </summary>
		public void AddPlayer(T player)
		{
			if (players == null)
				players = new List<T>();

			players.Add(player);
			UpdateList();
		}
		/// <summary>
		/// 선수 제거
		/// </summary>
		public void RemovePlayer(T player)
		{
			if (players != null)
			{
				if (players.Remove(player))
					UpdateList();
			}
		}
		/// <summary>
		/// 선수 교체
		/// </summary>
		public void ReplacePlayer(T player1, T player2)
		{
			if (players != null)
			{
				int idx = players.IndexOf(player1);
				if (idx >= 0)
				{
					players[idx] = player2;
					UpdateList();
				}
			}
		}

		/// <summary>
		/// 선수 스왑
		/// </summary>
		public void SwapPlayer(T player1, T player2)
		{
			if (players != null)
			{
				int index1 = players.IndexOf(player1);
				int index2 = players.IndexOf(player2);
				if (index1 >= 0 && index2 >= 0)
				{
					players[index2] = player1;
					players[index1] = player2;
					UpdateList();
				}
			}
		}

		/// <summary>
		/// 선수 리스트를 초기화한다. 선수 필터와 정렬도 지정해줘야 한다.
		/// </summary>
		public void Init(List<T> players, PlayerFilterType filterType, PlayerFilter filter, PlayerSortOption sortOption, int? maxSelection, bool resetPosition=true, bool clearSelection=true)
		{
			this.players = players;
			this.filterType = filterType;
			this.filter = filter;
			this.sortOption = sortOption;

			// A null maxSelection keeps the current limit.
			if (maxSelection != null)
				this.maxSelection = (int)maxSelection;

			if(clearSelection)
				ClearSelection();

			UpdateList();
			UpdateFilterButton();
			UpdateSortButton();
			if (resetPosition)
				ResetPosition();
		}

		private void Awake()
		{
			// Reads the panel's existing delegate, so a renderer assigned before Awake is kept and
			// OnDrawPlayer is only the default.
			dataPanel.RenderItem       = RenderItem ?? OnDrawPlayer;
			dataPanel.OnCreateItem     = OnCreateItem;
			dataPanel.AddChildEventListener(new DataEvents
			{
				OnClick = OnClickPlayer,
			});

			if (filterButton != null)
				EventDelegate.Add(filterButton.onClick, OnClickFilter);
			if (sortButton != null)
				EventDelegate.Add(sortButton.onClick, OnClickSort);

			awaked = true;

			// 이벤트 핸들러가 초기화된 다음에 초기화 코드를 실행시켜야 하는데 리스트에 등록했다가 초기화 직후의 데이터가 누락될 가능성이 있어 이벤트 핸들러를 사용하지 않고 별도의 awaked 상태 변수를 활용하여 직접 처리한다.
			if (players != null)
			{
				// Lists initialised before Awake were skipped by UpdateList, so they are drawn
				// here once the panel is wired.
				UpdateList();
			}
		}

		/// <summary>
		/// 스크롤 위치를 초기화한다.
		/// </summary>
		public void ResetPosition()
		{
			if (dataPanel is DataScrollPanel)
				(dataPanel as DataScrollPanel).ResetPosition();
		}

		/// <summary>
		/// 선수 선택되었을 때 발생하는 이벤트
		/// </summary>
		protected void FireOnChangeSelection()
		{
			if (selectionLabel != null)
			{
				if (string.IsNullOrEmpty(selectLocalization))
				{
					selectionLabel.text = selections.Count.ToString();
				}
				else if (Localization.Get(selectLocalization).Contains("{"))
				{
					NGUIUtils.Text(selectionLabel
						, Localization.Get(selectLocalization)
						, selections.Count);
				}
				else
				{
					NGUIUtils.Text(selectionLabel
						, "[C0E8FFFF]{0}[-] {1}[C0E8FFFF]/{2}"
						, Localization.Get(selectLocalization)
						, selections.Count
						, maxSelection);
				}
			}

			if (OnSelectionChange != null)
			{
				OnSelectionChange();
			}
		}

		/// <summary>
		/// 선수 리스트 갱신
		/// </summary>
		protected void UpdateList()
		{
			if (!awaked)
			{
				return;
			}

			int count = 0;
			// When no filter or sort applies, filterPlayers is the same list as players, so the
			// in-place Sort reorders the caller's list too.
			filterPlayers = players;

			if (players != null)
			{
				bool byFilter = filter == null || filter.IsDefault;
				bool bySort = sortOption == null || sortOption.IsDefault;

				if (filterType != PlayerFilterType.All)
					filterPlayers = filterPlayers.FindAll(GetFilterPredicate(PlayerFilterTypeUtils.GetFilter(filterType)));
				if (!byFilter)
					filterPlayers = filterPlayers.FindAll(GetFilterPredicate(filter));
				if (!bySort) // 정렬
					filterPlayers.Sort((IComparer<T>)(object)sortOption);

				count = filterPlayers.Count;
			}

			var beforeCount = selections.Count;
			// Selection is only refreshed when something was selected, and a null players list
			// clears it.
			if (beforeCount > 0)
			{
				if (filterPlayers != null)
					RefreshSelection(filterPlayers);
				else
					selections.Clear();
			}

			if (countLabel != null)
			{
				if (string.IsNullOrEmpty(countLocalization))
				{
					countLabel.text = count.ToString();
				}
				else if (Localization.Get(countLocalization).Contains("{"))
				{
					NGUIUtils.Text(countLabel
						, Localization.Get(countLocalization)
						, count);
				}
				else if (maxPlayerLocker)
				{
					NGUIUtils.Text(countLabel
						, "{0} {1}/{2}"
						, Localization.Get(countLocalization)
						, count
						, CommonData.user.playerLockerSize);
				}
				else
				{
					NGUIUtils.Text(countLabel
						, "{0} {1}"
						, Localization.Get(countLocalization)
						, count);
				}
			}

			// Assigning the data triggers the panel redraw; it follows RefreshSelection so items
			// draw with the pruned selection.
			dataPanel.GetComponent<DataHolder>().Data = filterPlayers;

			// Compares counts only, so a selection swapped for another of the same size fires no
			// event.
			if (beforeCount != selections.Count)
			{ // 선택된 선수가 필터링으로 제거되면 선택 이벤트가 발생하도록 한다.
				FireOnChangeSelection();
			}
		}

		/// <summary>
		/// 리프레쉬 선택
		/// </summary>
		protected virtual void RefreshSelection(List<T> filtered)
		{
			// The base version keeps any selection still in players, even ones hidden by the
			// filter; PlayerCardList narrows this to the filtered list.
			selections.RemoveAll(p => !players.Contains(p));
		}

		protected virtual Predicate<T> GetFilterPredicate(PlayerFilter filter)
		{
			return null;
		}

		protected virtual void OnCreateItem(GameObject go)
		{
		}

		protected virtual void OnClickFilter()
		{
		}

		protected virtual void OnClickSort()
		{
		}

		private void UpdateFilterButton()
		{
			if (filterButton != null)
			{
			}
		}

		private void UpdateSortButton()
		{
			if (sortButton != null)
			{
			}
		}

		private void OnDrawPlayer(GameObject go, object value)
		{
			var listItem = go.GetComponent<ListItem>();
			listItem.Selected = selections.Contains((T)value);
		}

		private void OnClickPlayer(DataEventSource source)
		{
			var holder = source as DataHolder;
			var player = (T)holder.Data;
			
			if (selections.Contains(player))
			{ // 리스트에 있던 선수는 리스트에서 제거해 선택을 취소시킨다.

				if (bSameSelectRemove == true) //같은 선수 클릭시 삭제
					selections.Remove(player);
			}
			else if (selections.Count >= maxSelection)
			{ // 선택 제한된 수를 이미 선택한 경우
				// A limit of 1 replaces the choice instead of showing a toast; larger limits block
				// further picks.
				if (maxSelection != 1)
				{ 
					// An empty key suppresses the toast but the click is still refused.
					if(maxSelectedLocalization != string.Empty)
					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open(maxSelectedLocalization); 
					return;
				}
				else
				{ // 제한 선수가 1명인 경우(일반적으로 웨이버)에는 팝업 대신 단순 교체를 시켜준다.
					selections.Clear();
					selections.Add(player);
				}
			}
			else
			{ // 새로 선택
				selections.Add(player);
			}

			dataPanel.Redraw();
			FireOnChangeSelection();
		}

		/// <summary>
		/// 해당 인덱스의 자식 오브젝트를 가져온다.
		/// </summary>
		public GameObject GetChild(int index)
		{
			return dataPanel.GetChild(index);
		}


		/// <summary>
		/// 해당 인덱스가 보여질 수 있게 셋팅한다.(필요시)
		/// </summary>
		public void EnsureItemVisible(int index)
		{
			if (dataPanel is DataScrollPanel)
				(dataPanel as DataScrollPanel).EnsureItemVisible(index);
		}
		
		static Dictionary<string, PlayerSortOption> sortOptions = new Dictionary<string, PlayerSortOption>();
	}
}
