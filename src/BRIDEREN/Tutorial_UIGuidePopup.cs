/*
 * Shows one guide, chosen by name among the root's children, as a sequence of pages, where each
 * child of that guide is one page. Taps on TouchBtn advance through the pages, and a tap on the
 * last page closes the popup. A "page/total" label tracks progress.
 */
namespace BRIDEREN
{
    using Valvador;
    using UnityEngine;

    public class Tutorial_UIGuidePopup : NGUIPopup
    {
        private string guideName;
        private int page;
        [SerializeField]
        private GameObject root;
        private int totalPages;

        /// <summary>
        /// With 3 pages, taps on pages 1 and 2 advance and the tap on page 3 closes. With no pages,
        /// the first tap closes.
        /// </summary>
        private void OnClick_TouchBtn()
        {
            if (this.page < this.totalPages)
            {
                this.page++;
                this.SetPage(this.page);
            }
            else
            {
                this.Close();
            }
        }

        public Valvador.PopupState Open(string guideName)
        {
            this.guideName = guideName;
            // The page is reset to 1 before showing, so OnShow opens each guide at its first page.
            this.page = 1;
            return this.ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/TouchBtn").onClick, new EventDelegate.Callback(this.OnClick_TouchBtn));
        }

        protected override void OnShow()
        {
            int childCount = this.root.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform child = this.root.transform.GetChild(i);
                child.gameObject.SetActive(child.name == this.guideName);
            }
            this.totalPages = UIUtils.Find<Transform>(this.root, "{0}", new object[] { this.guideName }).childCount;
            this.SetPage(this.page);
        }

        private void SetPage(int page)
        {
            if (this.totalPages > 0)
            {
                Transform transform = UIUtils.Find<Transform>(this.root, "{0}", new object[] { this.guideName });
                // The clamp keeps the page within 1..totalPages; with page 5 of 3, for example,
                // page 3 is shown.
                this.page = Mathf.Clamp(page, 1, this.totalPages);
                for (int i = 0; i < this.totalPages; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(this.page == (i + 1));
                }
                NGUIUtils.Text(this.Find<UILabel>("Info/TouchBtn/PageNum"), "{0}/{1}", new object[] { this.page, this.totalPages });
            }
            else
            {
                // A guide with no pages just hides the page counter.
                this.Find("Info/TouchBtn/PageNum").SetActive(false);
            }
        }
    }
}
