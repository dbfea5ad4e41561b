/*
 * Drives the game's UI manager, popups and views through helpers inherited from JobTest:
 * OpenLobby, Tap, Press and a fake server. Each test starts from the lobby, acts on it, then steps
 * EngineLoop frames until the expected screen state appears. The tests cover how popups report
 * results and close, how views stack and go back, how the loading counter drives the loading
 * popup, how list data reaches item renderers, and how a level load replaces the manager.
 */
using System;
using System.Collections.Generic;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Valvador UI framework driving the game's own manager, views and popups in a scene built
	/// as the player builds it.
	/// </summary>
	public class UIFrameworkTests : JobTest
	{
		[Fact]
		public void PopupResultReachesHandlersAndClosesThePopup()
		{
			var ui = OpenLobby();
			var popup = ui.Popup<ExceptionPopup>();

			var state = popup.Open("error");
			var calls = new List<string>();
			// The handlers are set after Open and before the press, so they see this popup's
			// outcome.
			state.OnOK = s => calls.Add("OK " + s.Result);
			state.OnCancel = s => calls.Add("Cancel");
			state.OnClose = s => calls.Add("Close " + s.State);
			Assert.True(popup.gameObject.activeSelf);
			Assert.Contains(popup, ui.CurrentPopups);
			Assert.True(ui.IsExistAcivePopup());

			Press(popup, PopupResults.OK);

			// OK reports its result first, then Close reports Closed, and Cancel is never called.
			Assert.Equal(new[] { "OK OK", "Close Closed" }, calls);
			Assert.True(EngineLoop.RunUntil(() => !popup.gameObject.activeSelf));
			Assert.DoesNotContain(popup, ui.CurrentPopups);
			// Closing an already closed popup must not call the handlers again, so the count stays
			// 2.
			popup.Close();
			Assert.Equal(2, calls.Count);
		}

		[Fact]
		public void ViewsStackAndGoBackReturnsToThePreviousOne()
		{
			// GET /api/mode/bridge answers with empty lists for the game mode view opened below.
			server.Register("GET", "/api/mode/bridge", 200, "{\"sme\":[],\"nme\":[]}");
			var ui = OpenLobby();
			var lobby = ui.CurrentView;

			Tap("UI Root/Footer/CommonButtons/Widget/GameMode");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is GameModeBridgeView));
			Assert.False(lobby.gameObject.activeSelf);

			ui.GoBack();

			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView == lobby));
			Assert.True(lobby.gameObject.activeSelf);
			Assert.False(ui.View<GameModeBridgeView>().gameObject.activeSelf);
			// At the root GoBack has nowhere to go, and the lobby stays current.
			ui.GoBack();
			Assert.Same(lobby, ui.CurrentView);
		}

		[Fact]
		public void LoadingCountOpensTheLoadingPopupOnceAndClosesItWithTheLast()
		{
			var ui = OpenLobby();
			var view = ui.CurrentView;
			var loading = ui.LoadingPopup;

			// Loading counts. Two trues need two falses before the popup hides, and one false,
			// even after 30 frames, keeps it open. The extra false cannot drive the count below
			// zero, because a single true afterwards opens the popup again.
			view.Loading = true;
			view.Loading = true;
			Assert.True(loading.gameObject.activeSelf);
			view.Loading = false;
			EngineLoop.Run(30);
			Assert.True(loading.gameObject.activeSelf);
			view.Loading = false;
			view.Loading = false;

			Assert.True(EngineLoop.RunUntil(() => !loading.gameObject.activeSelf));
			Assert.False(view.Loading);
			view.Loading = true;
			Assert.True(loading.gameObject.activeSelf);
		}

		[Fact]
		public void SettingHolderDataReachesItsRenderers()
		{
			var list = new GameObject("Data");
			var holder = list.AddComponent<DataHolder>();
			var panel = list.AddComponent<DataTablePanel>();
			var item = new GameObject("Item");
			item.SetActive(false);
			item.AddComponent<DataHolder>();
			panel.ItemPrefab = item;
			var rendered = new List<object>();
			// The callback receives each item's GameObject and its element, in list order.
			panel.RenderItem = (go, value) => rendered.Add(value);

			// Setting the data creates one child per element from the inactive prefab. Each
			// child's DataHolder then gets its element and its position as Index.
			holder.Data = new List<string> { "a", "b", "c" };

			Assert.Equal(new object[] { "a", "b", "c" }, rendered);
			Assert.Equal(3, list.transform.childCount);
			for (int i = 0; i < 3; i++)
			{
				var child = list.transform.GetChild(i).GetComponent<DataHolder>();
				Assert.Equal(rendered[i], child.Data);
				Assert.Equal(i, child.Index);
			}
		}

		[Fact]
		public void LoadLevelShowsTheNamedViewOfTheNewScene()
		{
			server.Register("GET", "/api/mode/bridge", 200, "{\"sme\":[],\"nme\":[]}");
			var old = OpenLobby();

			// LoadLevel takes the scene name and the view to show in it, so a new manager must
			// appear with that view current.
			old.LoadLevel("Lobby", nameof(GameModeBridgeView));

			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != old && UIManager.Instance?.CurrentView != null, 10));
			Assert.IsType<GameModeBridgeView>(UIManager.Instance.CurrentView);
			Assert.True(UIManager.Instance.CurrentView.gameObject.activeSelf);
			// Unity's overloaded equality makes a destroyed object compare equal to null, so this
			// checks the old manager is gone.
			Assert.True(old == null);
		}
	}
}
