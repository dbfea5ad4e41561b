/*
 * Drives tab switching on UI objects whose tab buttons sit under a "TabButtons" child, one button
 * per value of an enum. SetupTabs wires each button's click to a callback that defaults to
 * SelectTab. SelectTab walks every enum value and updates its button, labels, sprites and content
 * child to show only the chosen tab.
 */
using Valvador;
using System;
using UnityEngine;

public static class LayerUtils {
    const string TabButtonsName = "TabButtons";

    public static void SetupTabs<T>(GameObject go, Action<GameObject, T> action = null) {
        foreach (T v in Enum.GetValues(typeof(T))) {
            // The copy gives each click closure its own tab value.
            var curr = v;
            // A custom action replaces SelectTab entirely, so it must select the tab itself if
            // that is wanted.
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "{0}/{1}", TabButtonsName, curr).onClick, () => {
                (action ?? SelectTab<T>)(go, curr);
            });
        }
    }

    public static void SelectTab<T>(GameObject go, T selectedTab) {
        foreach (T v in Enum.GetValues(typeof(T))) {
            bool isSelectedTab = v.Equals(selectedTab);
            GameObject buttonGameObject = UIUtils.Find(go, "{0}/{1}", TabButtonsName, v);
            Transform contentTransform = go.transform.Find(v.ToString());
            GameObject contentGameObject = contentTransform == null ? null : contentTransform.gameObject;
            // Each enum value needs a button under TabButtons, because its components are read
            // without a null check; the content child, sprite and Enabled/Disabled children are
            // optional.
            UISprite countSprite = buttonGameObject.GetComponent<UISprite>();
            string spriteName = countSprite == null ? string.Empty : countSprite.spriteName;
            // The selected tab's button is disabled so it cannot be clicked again.
            buttonGameObject.GetComponent<UIButton>().isEnabled = !isSelectedTab;

            foreach (UILabel line in buttonGameObject.GetComponentsInChildren<UILabel>(true)) {
                LableStyles.TabGrayed(line, !isSelectedTab);
            }

            // Only buttons whose sprite name starts with "tap_B_" have their Piece sprites
            // switched between on and off.
            if (spriteName.StartsWith("tap_B_")) {
				foreach (UISprite sp in UIUtils.FindAll<UISprite>(buttonGameObject.transform, "Piece")) {
					sp.spriteName = isSelectedTab ? "tap_B_on_piece" : "tap_B_off_piece";
				}
            }

            GameObject enabled = UIUtils.Find(go, "{0}/{1}/Enabled", TabButtonsName, v);
            if (enabled != null) {
                enabled.SetActive(!isSelectedTab);
            }

            GameObject disabled = UIUtils.Find(go, "{0}/{1}/Disabled", TabButtonsName, v);
            if (disabled != null) {
                disabled.SetActive(isSelectedTab);
            }

            if (contentGameObject != null) {
                contentGameObject.SetActive(isSelectedTab);
            }
        }
    }

    public static void SetupTabs<T>(this UILayer layer, Action<GameObject, T> action = null) {
        SetupTabs(layer.gameObject, action);
    }

    public static void SelectTab<T>(this UILayer layer, T selectedTab) {
        SelectTab(layer.gameObject, selectedTab);
    }
}
