using System;
using System.Collections.Generic;
using BRIDEREN;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Valvador UI framework driving real views and popups of the game: each test builds what a
	/// scene would hold (a UIManager with its layer roots and the screens under them).
	/// </summary>
	public class UIFrameworkTests : IDisposable
	{
		/// <summary>A plain manager that counts its loading hooks.</summary>
		private class CountingUIManager : UIManager
		{
			public int Begins;
			public int Ends;

			protected override void OnBeginLoading()
			{
				Begins++;
			}

			protected override void OnEndLoading()
			{
				Ends++;
			}
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		private static CountingUIManager NewManager()
		{
			var ui = new GameObject("UI").AddComponent<CountingUIManager>();
			new GameObject("View").transform.parent = ui.transform;
			new GameObject("Popup").transform.parent = ui.transform;
			return ui;
		}

		private static GameObject NewChild(Transform parent, string name)
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			return go;
		}

		/// <summary>An inactive layer object under root, as a scene holds it until it is shown.</summary>
		private static T NewLayer<T>(Transform root, string name, params string[] buttons) where T : UILayer
		{
			var go = NewChild(root, name);
			go.SetActive(false);
			foreach (var button in buttons)
			{
				NewChild(go.transform, button).AddComponent<UIButton>();
			}
			return go.AddComponent<T>();
		}

		private static TestCustomizeView NewView(UIManager ui, string name)
		{
			return NewLayer<TestCustomizeView>(ui.GetLayerRoot(UILayerTypes.View), name, "CustomizeRunBtn");
		}

		[Fact]
		public void PopupResultReachesHandlersAndClosesThePopup()
		{
			var ui = NewManager();
			var popup = NewLayer<ExceptionPopup>(ui.GetLayerRoot(UILayerTypes.Popup), "ExceptionPopup", "OK", "Cancel");

			var state = ui.Popup<ExceptionPopup>().Open("error");
			var calls = new List<string>();
			state.OnOK = s => calls.Add("OK " + s.Result);
			state.OnCancel = s => calls.Add("Cancel");
			state.OnClose = s => calls.Add("Close " + s.State);
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal(new UIPopup[] { popup }, ui.CurrentPopups);
			Assert.True(ui.IsExistAcivePopup());

			// NGUIPopup binds the button named OK to the OK result.
			popup.transform.Find("OK").gameObject.SendMessage("OnClick");

			Assert.Equal(new[] { "OK OK", "Close Closed" }, calls);
			Assert.False(popup.gameObject.activeSelf);
			Assert.Empty(ui.CurrentPopups);
			popup.Close();
			Assert.Equal(2, calls.Count);
		}

		[Fact]
		public void ViewsStackAndGoBackReturnsToThePreviousOne()
		{
			var ui = NewManager();
			var first = NewView(ui, "First");
			var second = NewView(ui, "Second");

			first.Show();
			second.Show();
			Assert.Same(second, ui.CurrentView);
			Assert.False(first.gameObject.activeSelf);

			ui.GoBack();

			Assert.Same(first, ui.CurrentView);
			Assert.True(first.gameObject.activeSelf);
			Assert.False(second.gameObject.activeSelf);
			ui.GoBack();
			Assert.Same(first, ui.CurrentView);
		}

		[Fact]
		public void LoadingCountFiresTheHooksOnceEach()
		{
			var ui = NewManager();
			var view = NewView(ui, "View");
			view.Show();

			view.Loading = true;
			view.Loading = true;
			Assert.Equal(1, ui.Begins);
			view.Loading = false;
			Assert.Equal(0, ui.Ends);
			view.Loading = false;
			view.Loading = false;

			Assert.Equal(1, ui.Begins);
			Assert.Equal(1, ui.Ends);
			Assert.False(view.Loading);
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
			panel.RenderItem = (go, value) => rendered.Add(value);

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
			TestCustomizeView view = null;
			SceneManager.RegisterSceneBuilder("UIFrameworkScene", () => {
				var ui = NewManager();
				NewLayer<ExceptionPopup>(ui.GetLayerRoot(UILayerTypes.Popup), "ExceptionPopup");
				view = NewView(ui, "Customize");
			});
			var old = NewManager();
			NewView(old, "Old").Show();

			old.LoadLevel("UIFrameworkScene", nameof(TestCustomizeView));

			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance != old && UIManager.Instance.CurrentView != null, 10));
			Assert.Same(view, UIManager.Instance.CurrentView);
			Assert.True(view.gameObject.activeSelf);
			Assert.True(old == null);
		}
	}
}
