/*
 * Schedules and cancels Android local notifications through static calls on a Java alarm receiver
 * class; on other platforms nothing is scheduled or cancelled. UpdateLocalPush is the pause hook.
 * Pausing schedules one notification with id 1, timed from the user's remaining ball generation
 * seconds, and resuming cancels it.
 */
using UnityEngine;
using System;

namespace BRIDEREN
{
	public class LocalPushManager
	{
		public static void InitNotification()
		{
		}
		
		/// <summary>
		/// Cancels only the alarm with the fixed id 1.
		/// </summary>
		static void CancelNotifications()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaClass javaClass = new AndroidJavaClass("com.gallerex.games.pbr.lib.AlarmReceiver");
				if (javaClass != null)
				{
					javaClass.CallStatic("CancelNotificationAlarm",1);
				}
			}
		}
		
		public static void CancelLocalNotification(int id)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaClass javaClass = new AndroidJavaClass("com.gallerex.games.pbr.lib.AlarmReceiver");
				if (javaClass != null)
				{
					javaClass.CallStatic("CancelNotificationAlarm",id);
					Debug.LogError("CancelNotificationAlarm");
				}
			}
		}
		
		public static void AddLocalNotification(
			int id,string body, long sendAt)
		{
			// Reads the local push preference from a new GameSetting; when it is disabled, nothing
			// is scheduled.
			GameSetting	gameSetting = new GameSetting();

			if(! gameSetting.localPushEnable)
				return;

			// 예약시간이 현재시간보다 과거 이면 건너띔.
			var datetime = TimeUtils.JavaTimeStampToDateTime(sendAt);
			// sendAt is a Java timestamp converted to a local DateTime; a time at or before now is
			// dropped.
			if(datetime <= DateTime.Now)
				return;

			if( Application.platform == RuntimePlatform.Android )
			{
				AndroidJavaClass javaClass = new AndroidJavaClass("com.gallerex.games.pbr.lib.AlarmReceiver");
				if (javaClass != null)
				{
					// Any earlier alarm with this id is cancelled before the new one is set, so a
					// repeated call replaces it.
					javaClass.CallStatic("CancelNotificationAlarm",id);
					javaClass.CallStatic("SetNotificationAlarm",id,sendAt,body);
					Debug.LogError("AddLocalNotification");
				}
			}
		}
		
		public static void UpdateLocalPush(bool bIsPause)
		{
			if(!bIsPause)
			{
				// Resuming cancels id 1 through both of these calls.
				CancelNotifications();
				if(Application.platform == RuntimePlatform.Android)
				{
					CancelLocalNotification(1);
				}
			}
			else
			{
				if( CommonData.user == null ) return;

				// A notification is scheduled only when more than 300 seconds remain, and it fires
				// 300 seconds past the remaining time. For example, 600 remaining seconds gives a
				// notification 900 seconds from now.
				if(CommonData.user.ballFullGenerateRemainSeconds > 300)
				{
					DateTime sendTime = System.DateTime.Now.AddSeconds(CommonData.user.ballFullGenerateRemainSeconds+300);
					AddLocalNotification(1, Localization.Get("settings_push_text01"), TimeUtils.DateTimeToJavaTimestamp(sendTime));
				}
			}
		}
		
		public static void ClearRegistedPush()
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaClass javaClass = new AndroidJavaClass("com.gallerex.games.pbr.lib.AlarmReceiver");
				if (javaClass != null)
				{
					javaClass.CallStatic("CancelNotificationAlarm",1);
				}
			}
		}
		
		public static void ClearReceivedPush()
		{
			if ( Application.platform == RuntimePlatform.Android )
			{
				AndroidJavaClass javaClass = new AndroidJavaClass("com.gallerex.games.pbr.lib.AlarmReceiver");
				if (javaClass != null)
				{
					javaClass.CallStatic("ClearReceivedNotification");
				}
			}
		}

		public static void ClearLocalPush()
		{
			CancelNotifications();
		}

		public class LocalPushInfo
		{
			/// <summary>
			/// alert
			/// 예약 푸시 메시지
			/// </summary>
			public string alert;
			/// <summary>
			/// title
			/// 푸시 제목
			/// </summary>
			public string title;
			/// <summary>
			/// 푸시 본문
			/// </summary>
			public string body;

			/// <summary>
			/// 예약 시간
			/// </summary>
			public long sendAt;
		}
	}

}
