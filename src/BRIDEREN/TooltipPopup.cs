/*
 * Shows item, message and skill tooltips. Each subclass stores its data, then calls the base Open,
 * which positions the "Info" sprite at the last UI pointer position, keeps it on screen, and shows
 * the popup. Each OnShow fills only the labels whose references are assigned.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class Tooltip_ItemPopup : TooltipPopup
	{
		[SerializeField]
		private UITexture Icon;
		[SerializeField]
		private UILabel Name;
		[SerializeField]
		private UILabel Desc;
		[SerializeField]
		private UILabel Level;

		private ItemData itemData;

		public PopupState Open(int itemId)
        {
            // A null result makes OnShow return early, leaving the labels as they were.
            itemData = CommonData.gameData.GetItemData(itemId);

            return Open();
		}

		protected override void OnShow()
		{
			if(itemData == null) return;

			if(Icon != null) TextureStyles.ItemIcon(Icon, itemData);
			if(Name != null) Name.text = itemData.Name;
			if(Desc != null) Desc.text = itemData.Description;
			if(Level != null) Level.text = string.Empty;
		}
    }

	public class Tooltip_MessagePopup : TooltipPopup
	{
		[SerializeField]
		private UILabel Title;
		[SerializeField]
		private UILabel Msg;

		private string title;
		private string msg;

		public PopupState Open(string title, string msg)
        {
			this.title = title;
			this.msg = msg;

            return Open();
		}

		protected override void OnShow()
		{
			if(Title != null) Title.text = title;
			if(Msg != null) Msg.text = msg;
		}
    }

	public class Tooltip_SkillPopup : TooltipPopup
	{
		[SerializeField]
		private UILabel Name;
		[SerializeField]
		private UILabel Desc;
		[SerializeField]
		private UILabel Level;

		private PlayerSkill skill = null;
		private PlayerSkillProperty property = null;

		public PopupState Open(PlayerSkill skill)
        {
			this.skill = skill;
			// The property is looked up only for a non-null skill. OnShow returns early when
			// either value is null.
			if(skill != null)
				this.property = CommonData.gameData.GetPlayerSkillProperty(skill.code);

            return Open();
		}

		protected override void OnShow()
		{
			if(skill == null || property == null) return;

			if(Name != null) Name.text = property.Name;
			if(Desc != null) Desc.text = property.Desc;
			if(Level != null)
			{
				Level.text = string.Format("Lv.{0}", skill.level);
				// Green marks a skill at max level, and white is used for any other level.
				Level.color = skill.IsMaxLevel ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
			}
		}
    }

	public class TooltipPopup : NGUIPopup
	{
        protected Camera uiCamera;
		protected UISprite info;
		protected Transform infoTrans;
        protected Vector3 mPos;
        /// <summary>
        /// Width and height of the Info sprite, with z left at 0.
        /// </summary>
        protected Vector3 mSize = Vector3.zero;

		/// <summary>
		/// The sprite's top-left corner follows the pointer and is pushed left or up so its right
		/// and bottom edges stay on screen.
		/// </summary>
		protected PopupState Open()
        {
            // The sprite and camera are looked up on first use and cached for later opens.
            if (info == null) info = Find<UISprite>("Info");
            if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

			infoTrans = info.transform;

			mPos = UICamera.lastEventPosition;
			mSize = new Vector2(info.width, info.height);

			if(uiCamera != null)
			{
                // Converts the pointer from pixels to a 0–1 viewport fraction.
                mPos.x = Mathf.Clamp01(mPos.x / Screen.width);
                mPos.y = Mathf.Clamp01(mPos.y / Screen.height);

                // val is half the screen height in the parent's local units, and hval is pixels
                // per local unit. With orthographicSize 1, parent scale 1/360 and a 720-px-high
                // screen, val is 360 and hval is 1. A 300-wide sprite on a 1280-px screen then
                // gives offset.x 0.234, so x is capped at 0.766.
                float val = uiCamera.orthographicSize / infoTrans.parent.lossyScale.y;
                float hval = Screen.height * 0.5f / val;

                Vector2 offset = new Vector2(hval * mSize.x / Screen.width, hval * mSize.y / Screen.height);

                mPos.x = Mathf.Min(mPos.x, (1f - offset.x));
                mPos.y = Mathf.Max(mPos.y, offset.y);

                infoTrans.position = uiCamera.ViewportToWorldPoint(mPos);

                // Rounds the local position to whole units.
                mPos = infoTrans.localPosition;
                mPos.x = Mathf.Round(mPos.x);
                mPos.y = Mathf.Round(mPos.y);
			}
			else
			{
				// Pixel fallback when no camera is found. On a 1280-px-wide screen, a 300-wide
				// sprite at x 1100 moves to 980. Subtracting half the screen width then gives 340
				// in centre-origin coordinates.
				if(mPos.x + mSize.x > Screen.width)
				{
					mPos.x = Screen.width - mSize.x;
				}
				if(mPos.y - mSize.y < 0f)
				{
					mPos.y = mSize.y;
				}

				mPos.x -= Screen.width * 0.5f;
                mPos.y -= Screen.height * 0.5f;
			}

			infoTrans.localPosition = mPos;

            return ShowPopup();
		}
    }
}
