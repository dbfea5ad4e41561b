/*
 * Drives a set of UIToggles as one exclusive tab group. On awake it takes a group number from the
 * shared counter on NPBUIManager, assigns it to every toggle and subscribes to their changes; a
 * toggle that turns on is drawn pressed, made non-clickable and reported through onSelected. A
 * selection made while the object is inactive is held until Update sees it active.
 */
using Valvador;
using System;
using UnityEngine;

namespace BRIDEREN
{
	public class TabButtonController : UILayer
	{
		public int SelectIndex
		{
			get
			{
				return this.selectedIndex; 
			}

			set
			{
				this.Select(value); 
			}
		}

		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		protected override void OnAwakeLayer()
		{
			if (this.toggles != null)
			{
				// While the counter is still 0, it is raised to the highest groupIndex among
				// existing controllers, or to 1 if none are found; otherwise it is simply
				// incremented.
				if (Valvador.NPBUIManager.Instance.toggleGroup == 0)
				{
					TabButtonController[] array = (TabButtonController[])UnityEngine.Object.FindObjectsOfType(typeof(TabButtonController));
					if (array.Length == 0)
					{
						Valvador.NPBUIManager.Instance.toggleGroup++;
					}
					else
					{
						foreach (TabButtonController tabButtonController in array)
						{
							if (Valvador.NPBUIManager.Instance.toggleGroup < tabButtonController.groupIndex)
							{
								Valvador.NPBUIManager.Instance.toggleGroup = tabButtonController.groupIndex;
							}
						}
					}
				}
				else
				{
					Valvador.NPBUIManager.Instance.toggleGroup++;
				}
				this.groupIndex = Valvador.NPBUIManager.Instance.toggleGroup;
				foreach (UIToggle toggle in this.toggles)
				{
					toggle.group = this.groupIndex;
					// The lambda captures the loop's own toggle, so each handler reports the
					// toggle that actually changed.
					EventDelegate.Add(toggle.onChange, delegate()
					{
						this.OnChange_Toggle(toggle);
					});
				}
			}
		}

		protected override void OnDisableLayer()
		{
			foreach (UIToggle uitoggle in this.toggles)
			{
				// Turning every toggle off and restoring clickability leaves no tab selected once
				// the layer is disabled.
				uitoggle.Set(false, true);
				this.DrawTab(uitoggle, false);
				UICustomButton component = uitoggle.GetComponent<UICustomButton>();
				if (component != null)
				{
					component.isEnabled = true;
				}
			}
		}

		private void Update()
		{
			if (this.waitActiveInHierarchy && base.gameObject.activeInHierarchy)
			{
				this.waitActiveInHierarchy = false;
				this.Select(this.waitSelectIndex);
			}
		}

		private void Select(int index)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				this.waitSelectIndex = index;
				this.waitActiveInHierarchy = true;
				return;
			}
			// Indexes past the last toggle are ignored; switching a toggle on fires
			// OnChange_Toggle, which sets selectedIndex again and calls onSelected.
			if (index < this.toggles.Length)
			{
				this.selectedIndex = index;
				this.toggles[index].Set(true, true);
			}
		}

		private void DrawTab(UIToggle toggle, bool state)
		{
			toggle.gameObject.GetComponent<BoxCollider>().enabled = !state;
			toggle.gameObject.GetComponent<UICustomButton>().SetState((!state) ? UIButtonColor.State.Normal : UIButtonColor.State.Pressed, true);
		}

		private void OnChange_Toggle(UIToggle toggle)
		{
			this.DrawTab(toggle, toggle.value);
			if (toggle.value)
			{
				for (int i = 0; i < this.toggles.Length; i++)
				{
					if (this.toggles[i].Equals(toggle))
					{
						this.selectedIndex = i;
						if (this.onSelected != null)
						{
							this.onSelected(this.selectedIndex);
						}
						break;
					}
				}
			}
		}

		[SerializeField]
		private UIToggle[] toggles = null;

		[HideInInspector]
		public int groupIndex = 1;

		public TabButtonController.OnSelected onSelected = null;

		private int selectedIndex;

		private bool waitActiveInHierarchy;

		private int waitSelectIndex;

		public delegate void OnSelected(int selectedIndex);
	}
}
