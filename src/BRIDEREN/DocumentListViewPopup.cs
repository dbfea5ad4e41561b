using Valvador;

namespace BRIDEREN
{
	/// <summary>
	/// The document list that the older start-up flow (DownloadView) shows once the download is
	/// done. Nothing in the project lists its documents, so only the notice opening is known; the
	/// list itself comes from the popup's prefab.
	/// </summary>
	public class DocumentListViewPopup : NGUIPopup
	{
		public PopupState OpenWithOnlyNotice()
		{
			return ShowPopup();
		}
	}
}
