using Valvador;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 로딩 팝업 표시.
    /// </summary>
    public class LoadingPopup : NGUIPopup
    {
        /// <summary>
        /// 로딩 출력 지연 시간.
        /// </summary>
        public float Delay = 0.5f;

        /// <summary>
        /// 화면을 여는 명령을 요청한다.
        /// </summary>
        /// <returns>창의 상태</returns>
        public PopupState Open()
        {
            return ShowPopup();
        }

        /// <summary>
        /// 로딩 표시 초기화 & 비동기 로딩 애니메이션 시작.
        /// </summary>
        protected override void OnShow()
        {
            // The indicator stays hidden for the first Delay seconds, so short loads never show
            // it.
            Find("Loading").SetActive(false);
            // Stops any earlier run first so that opening again does not start a second loop.
            StopCoroutine("LoadingAni");
            StartCoroutineWhenActive("LoadingAni");
        }

        /// <summary>
        /// 로딩 label 표시, .... 로딩 표시.
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator LoadingAni()
        {
            yield return new WaitForSeconds(Delay);
            Find("Loading").SetActive(true);

            for (int index = 0; ; ++index)
            {
                // The number of dots cycles 0,1,2,3 every 0.5 seconds, so index 5 shows
                // "Loading.".
                Find<UILabel>("Loading/Label").text = "Loading" + "....".Substring(0, (index % 4));
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
