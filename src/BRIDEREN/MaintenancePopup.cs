using Valvador;
using Valvador.LitJson;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
	/// <summary>
	/// 점검 팝업.
	/// </summary>
	public class MaintenancePopup : NGUIPopup
	{
		/// <summary>
		/// 점검 결과.
		/// </summary>
		private MaintenanceResult result;

		/// <summary>
		/// 점검 참/거짓.
		/// </summary>
		private bool isMaintenance;

		/// <summary>
		/// 팝업을 연다.
		/// </summary>
		/// <param name="message">메시지.</param>
		/// <returns>팝업의 상태.</returns>
		public PopupState Open(string message)
		{
			Init();
			// The message may be a localization key or plain text; either way surrounding
			// whitespace is trimmed.
			message = GetMessage(message).Trim();
			this.Find<UILabel>("Info/Message").text = message;
			// Run on UIManager so the check finishes even if this popup is closed first.
			UIManager.Instance.StartCoroutine(CheckMaintenance());

			ShowPopup();
			return this.state;
		}

		/// <summary>
		/// 출력 시 메소드.
		/// </summary>
		protected override void OnShow()
		{
		}

		/// <summary>
		/// 출력 시 핸들러 연결.
		/// </summary>
		protected override void OnFirstShow()
		{
			this.TopMost = true;
			EventDelegate.Add(this.Find<UIButton>("Info/CloseBtn").onClick, this.OnClickCloseMessagePopup);
			EventDelegate.Add(this.Find<UIButton>("Maintenance/NoticeBtn").onClick, this.OnClickMaintenanceNoticeBtn);
			EventDelegate.Add(this.Find<UIButton>("Maintenance/OKBtn").onClick, this.OnClickMaintenanceOKBtn);
		}

		/// <summary>
		/// 초기화.
		/// </summary>
		private void Init()
		{
			// Reset on every open so a notice from an earlier maintenance state does not stay
			// visible.
			isMaintenance = false;
			Find("Info").SetActive(true);
			Find("Maintenance").SetActive(false);
		}

		/// <summary>
		/// 로컬리 처리된 메시지 반환.
		/// </summary>
		/// <param name="message">메시지.</param>
		/// <returns>로컬리 처리된 메시지.</returns>
		private string GetMessage(string message)
		{
			if (Localization.Exists(message))
			{
				return Localization.Get(message);
			}
			else
			{
				return message;
			}
		}

		/// <summary>
		/// 서버 점검 체크 비동기 요청.
		/// </summary>
		/// <returns>IEnumerator</returns>
		private IEnumerator CheckMaintenance()
		{
			using (WWW www = new WWW(BuildPhaseSetting.Instance.maintenanceCheckUrl))
			{
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					// If the check fails, isMaintenance stays false and closing simply closes the
					// popup.
					yield break;
				}

				result = JsonMapper.ToObject<MaintenanceResult>(www.text);
				isMaintenance = result.isMaintenance;
				SetMaintenanceUI(result);
			}
		}

		/// <summary>
		/// 서버 점검 ui 출력.
		/// </summary>
		/// <param name="result">서버 점검 결과.</param>
		private void SetMaintenanceUI(MaintenanceResult result)
		{
			this.Find<UILabel>("Maintenance/Date").Text(Localization.Get("maintenance_popup_text03"), string.Format("{0:yyyy/MM/dd(HH:mm)}", result.startDate), string.Format("{0:yyyy/MM/dd(HH:mm)}", result.endDate));
			// The server message contains escaped "\n" sequences, which are turned into real line
			// breaks.
			this.Find<UILabel>("Maintenance/Message").text = result.message.Replace("\\n", "\n");
		}

		/// <summary>
		/// 점검 팝업 창닫기.
		/// </summary>
		private void OnClickCloseMessagePopup()
		{
			if (this.isMaintenance)
			{
				// While in maintenance, closing the message switches to the maintenance notice
				// instead of closing the popup.
				Find("Info").SetActive(false);
				Find("Maintenance").SetActive(true);
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// 팝업 창 > 공지사항 메뉴 출력.
		/// </summary>
		private void OnClickMaintenanceNoticeBtn()
		{
			SingletonMonoBehaviour<SdkManager>.Instance.ShowPlugSdkMenu(558);
		}

		/// <summary>
		/// 종료.
		/// </summary>
		private void OnClickMaintenanceOKBtn()
		{
			// The only action on the maintenance notice besides the notice menu is quitting the
			// app.
			Application.Quit();
		}
	}
}
