/*
 * Wraps the SendBird chat SDK in a singleton Unity component. It initialises the client once,
 * connects the current user, enters or creates one open channel per clan, and sends and loads
 * messages on that channel. Init must run before Connect, and Connect must succeed before a
 * channel is entered. currentChannel is set on enter or create, and it is what sending, loading
 * and exiting act on. Outgoing text is Base64-encoded inside a JSON ChatModel. The
 * IsSendbirdException overloads route SDK errors to an optional failure callback and, when clan
 * data is given, to SendbirdExceptionHandler, which creates a missing channel and enters it.
 */
using System;
using UnityEngine;
using SendBird;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Networking;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using BRIDEREN;

public class ChatManager : Valvador.SingletonMonoBehaviour<ChatManager>
{
    #region Static constants
    public static class SendBirdConstants
    {
        // sendbird app Id
        public static string appId  = BuildPhaseSetting.Instance.phase.Contains("DEV") || BuildPhaseSetting.Instance.phase.Contains("STAGE") ? "YOUR_SENDBIRD_DEV_APP_ID" : "YOUR_SENDBIRD_PROD_APP_ID";
        public static string apiToken = BuildPhaseSetting.Instance.phase.Contains("DEV") || BuildPhaseSetting.Instance.phase.Contains("STAGE") ? "YOUR_SENDBIRD_DEV_API_TOKEN" : "YOUR_SENDBIRD_PROD_API_TOKEN";
        public static string apiUrlFormat = "https://api.sendbird.com/v3/open_channels/{0}";
    }
    #endregion

    public class ChatEventHandler
    {
        #region Event Delegate
        public delegate void OnConnectSuccess();
        public delegate void OnConnectFail();
        public delegate void OnEnterSuccess();
        public delegate void OnEnterFail();
        public delegate void OnCreateOpenChannelSuccess();
        public delegate void OnCreateOpenChannelFail();
        #endregion
    }

    #region Event Delegat Register
    public SendBirdClient.ChannelHandler.OnMessageDeletedDelegate OnMessageDeleted;
    /// <summary>
    /// Starts as an empty delegate so Connect can invoke it without a null check; the other events
    /// start as null.
    /// </summary>
    public ChatEventHandler.OnConnectSuccess OnCunnectSuccess = delegate { };
    public ChatEventHandler.OnConnectFail OnConnectFail;
    public ChatEventHandler.OnEnterSuccess OnEnterSuccess;
    public ChatEventHandler.OnEnterFail OnEnterFail;
    public ChatEventHandler.OnCreateOpenChannelSuccess OnCreateOpenChannelSuccess;
    public ChatEventHandler.OnCreateOpenChannelFail OnCreateOpenChannelFail;
    #endregion

    private string EncryDecryKey = "YOUR_MESSAGE_ENCRYPTION_KEY";

    private BaseChannel currentChannel;
    /// <summary>
    /// Filled only by LoadGroupChannelChattings, and only with UserMessage entries.
    /// </summary>
    Queue<BaseMessage> chatQueue = new Queue<BaseMessage>();
    /// <summary>
    /// One shared handler registered under the id "default". SetMessageReceiveHandler swaps its
    /// callback in place, so changing the receiver needs no new registration.
    /// </summary>
    SendBirdClient.ChannelHandler channelHandler = new SendBirdClient.ChannelHandler();

    #region External Accessors
    public string OpenChannelUrl
    {
        get { return currentChannel == null ? string.Empty : currentChannel.Url; }
    }
    public bool IsConnect
    {
        get { return SendBirdClient.GetConnectionState() == SendBirdClient.ConnectionState.OPEN; }
    }
    #endregion

    #region Public Functions
    private bool isInit;

    const string UNIQUE_HANDLER_ID = "BRIDEREN_ConnectHandler_Id";

    public void Init()
    {
        // The isInit guard makes the dispatcher setup, SDK init and connection handler
        // registration happen once per component.
        if ( !isInit ) {
            SendBirdClient.SetupUnityDispatcher(gameObject);
            // The dispatcher runs as a coroutine on this component, so it stops if this GameObject
            // is disabled or destroyed.
            StartCoroutine(SendBirdClient.StartUnityDispatcher);
            SendBirdClient.Init(SendBirdConstants.appId);
            InitConnectionHandler();

            isInit = true;
        }
    }

    public void Connect(Action onSuccess, Action onFail)
    {
        // Two steps: connect with the user's authId, then set the nickname to phase_teamName (for
        // example "PROD_Tigers"). onSuccess and then OnCunnectSuccess run only after both succeed;
        // either failure calls onFail and stops.
        SendBirdClient.Connect(CommonData.user.authId, (SendBird.User user, SendBirdException e) =>
        {
            if ( IsSendbirdException(e, onFail) ) {
                return;
            }

            SendBirdClient.UpdateCurrentUserInfo($"{BuildPhaseSetting.Instance.phase}_{CommonData.team.name}", null, (SendBirdException e2) =>
            {
                if ( IsSendbirdException(e2, onFail) ) {
                    return;
                }

                if ( onSuccess != null ) {
                    onSuccess();
                }

                OnCunnectSuccess();
            });
        });
    }

    public void Disconnect()
    {
        if ( IsConnect ) {
            SendBirdClient.Disconnect(() =>
            {
                Debug.LogWarning("Sendbird Disconnect Success");
            });
        }
    }

    private void InitConnectionHandler()
    {
        SendBirdClient.ConnectionHandler handler = new SendBirdClient.ConnectionHandler();

        // A failed automatic reconnect falls back to a full Connect with no callbacks;
        // OnCunnectSuccess still fires if it succeeds.
        handler.OnReconnectFailed = () =>
        {
            Connect(null, null);
        };
        handler.OnReconnectStarted = () =>
        {
        };
        handler.OnReconnectSucceeded = () =>
        {
        };

        SendBirdClient.AddConnectionHandler(UNIQUE_HANDLER_ID, handler);
    }

    /// <summary>
    /// 오픈 채널에서 나가기 전 이벤트 핸들러 설정 및 추가
    /// </summary>
    private void InitMessageReceiveHandler()
    {
        // Called after every successful create or enter, registering the same shared handler again
        // under "default".
        SendBirdClient.AddChannelHandler("default", channelHandler);
    }

    public void SetMessageReceiveHandler(SendBirdClient.ChannelHandler.OnMessageReceivedDelegate OnReceivedOpenChannelMessage)
    {
        channelHandler.OnMessageReceived = OnReceivedOpenChannelMessage;
    }

    private void RemoveMessageReceiveHandler()
    {
        SendBirdClient.RemoveChannelHandler("default");
    }

    /// <summary>
    /// 채팅 채널 만들기
    /// </summary>
    private void CreateOpenChannel(long clanId, Action onSuccess = null)
    {
        // The channel name is phase_clanId, for example "PROD_42". On success the channel is
        // stored, the receive handler is registered and the channel is entered by URL, with
        // onSuccess passed on. A creation error returns without calling anything.
        OpenChannel.CreateChannel($"{BuildPhaseSetting.Instance.phase}_{clanId}", null, string.Empty, (OpenChannel openChannel, SendBirdException createException) =>
        {
            if ( IsSendbirdException(createException) ) {
                return;
            }

            currentChannel = openChannel;

            InitMessageReceiveHandler();

            EnterOpenChannel(openChannel.Url, clanId, onSuccess);
        });
    }

    /// <summary>
    /// 오픈 채널 삭제
    /// </summary>
    public void DeleteOpenChannel( string channelUrl )
    {
        // Runs on this component's coroutine scheduler, so it is cut short if the component is
        // disabled or destroyed.
        StartCoroutine( DeleteOpenChannelRequest( channelUrl ) );
    }

    private IEnumerator DeleteOpenChannelRequest( string channelUrl )
    {
        // Deletes through the REST platform API instead of the SDK, with channelUrl substituted
        // into the path and the API token sent as a header.
        UnityWebRequest www = UnityWebRequest.Delete( string.Format( SendBirdConstants.apiUrlFormat, channelUrl ) );
        www.SetRequestHeader( "Content-Type", "application/json" );
        www.SetRequestHeader( "Api-Token", SendBirdConstants.apiToken );
        yield return www.SendWebRequest();
         
        if ( www.isNetworkError || www.isHttpError ) {
            Debug.LogError(www.error);
        } else {
            Debug.LogError("Delete Success!");
        }
    }

    public void GettingOpenChannelList()
    {
        OpenChannelListQuery listQuery = OpenChannel.CreateOpenChannelListQuery();
        listQuery.Next((List<OpenChannel> channels, SendBirdException e) =>
        {
            if ( IsSendbirdException(e) ) {
                return;
            }

            OpenChannel channel = channels.Find(p => p.Name == "Name");
            currentChannel = channel;
        });
    }

    /// <summary>
    /// 존재하는 오픈 채팅채널 참여 하기
    /// </summary>
    public void EnterOpenChannel(string channelUrl, long clanId, Action onSuccess = null)
    {
        if ( string.IsNullOrEmpty(channelUrl) ) {
            channelUrl = "sendbird_open_channel_";
        }

        OpenChannel.GetChannel(channelUrl, (OpenChannel openChannel, SendBirdException e1) =>
        {
            // Passing the clan id string as data routes a failed lookup to
            // SendbirdExceptionHandler. For error 400201 (no such channel) it creates
            // "phase_clanId" and enters it, with onSuccess as the follow-up action.
            if ( IsSendbirdException(e1, onSuccess, clanId.ToString()) ) {
                Debug.LogError(e1.Message);
                return;
            }

            // A failure to enter ends silently: no callback runs and currentChannel keeps its
            // previous value.
            openChannel.Enter((SendBirdException e2) =>
            {
                if ( IsSendbirdException(e2) ) {
                    return;
                }

                // currentChannel changes only after the channel has been entered successfully.
                currentChannel = openChannel;
                InitMessageReceiveHandler();

                if ( onSuccess != null ) {
                    onSuccess();
                }
            });
        });
    }

    /// <summary>
    /// 오픈 채널 나가 기
    /// </summary>
    public void ExitOpenChannel()
    {
        if ( currentChannel != null ) {
            ((OpenChannel)currentChannel).Exit((SendBirdException e) =>
            {
                if ( IsSendbirdException(e) ) {
                    return;
                }
            });
        }
    }

    /// <summary>
    /// 채팅 보내기
    /// </summary>
    public void SendUserOpenChannelMessage(string teamName, string message, Action<UserMessage> onSuccess, Action onFail)
    {
        // Sends as the signed-in user, with type USER and system type NONE.
        SendOpenChannelMessage(CommonData.user.id, teamName, message, ChatMessageType.USER, ChatSystemType.NONE, onSuccess, onFail);
    }

    /// <summary>
    /// 오픈 채팅 메세지 보내기
    /// </summary>
    private void SendOpenChannelMessage(long actionUserId, string teamName, string message, ChatMessageType messageType, ChatSystemType systemType, Action<UserMessage> onSuccess, Action onFail)
    {
        // Without a channel, this logs and returns without calling onSuccess or onFail.
        if ( currentChannel == null ) {
            Debug.LogError("CurrentChannel is null. Init CurrentChannel");
            return;
        }

        currentChannel.SendUserMessage(ConvertMessageToJson(actionUserId, teamName, message, messageType, systemType), string.Empty, (UserMessage userMessage, SendBirdException e) =>
        {
            if ( IsSendbirdException(e, onFail) ) {
                return;
            }

            if ( onSuccess != null ) {
                onSuccess(userMessage);
            }
        });
    }

    public void SendSystemOpenChannelMessage(long actionUserId, string message, Clan clan, ChatSystemType systemType)
    {
        // When not connected, this chains Connect, then EnterOpenChannel for the clan's channel
        // (creating it through the 400201 path if missing), then the send. No failure callbacks
        // exist anywhere on that chain.
        if ( IsConnect ) {
            SendOpenChannelMessage(actionUserId, string.Empty, message, ChatMessageType.SYSTEM, systemType, null, null);
        } else {
            Connect(() => { EnterOpenChannel(clan.chatUrl, clan.clanId, () =>
            {
                SendOpenChannelMessage(actionUserId, string.Empty, message, ChatMessageType.SYSTEM, systemType, null, null);
            }); }, null);
        }
    }

    /// <summary>
    /// 보낼 메세지 유니티 언어로 설정
    /// ex) {"actionUserId":01, "messageType":ChatMessageType.System, "teamName":"LZ", "systemType" : ChatSystemType.RANKING, "message":"Hello" }
    /// </summary>
    private string ConvertMessageToJson(long actionUserId, string teamName, string message, ChatMessageType messageType, ChatSystemType systemType)
    {
        // The text is Base64-encoded from UTF-8, so "Hi" becomes "SGk="; readers reverse it with
        // MessageBase64Decoding.
        string stringMessage = MessageBase64Encoding(message);
        ChatModel messageModel = new ChatModel()
        {
            actionUserId = actionUserId,
            messageType = messageType,
            teamName = teamName,
            systemType = systemType,
            message = stringMessage
        };

        return JsonUtility.ToJson(messageModel);
    }

    /// <summary>
    /// 보낼 메세지 반환
    /// </summary>
    private string MessageBase64Encoding(string message)
    {
        Encoding encoding = Encoding.UTF8;
        byte[] stringByte = encoding.GetBytes(message);
        return Convert.ToBase64String(stringByte);
    }


    /// <summary>
    /// 보낼 메세지 디코딩
    /// </summary>
    public string MessageBase64Decoding(string encodingMessage)
    {
        Encoding encoding = Encoding.UTF8;
        try {
            // Input that is not valid Base64 (FormatException) is returned as is, so plain-text
            // messages still display. A null input is also caught and returns null.
            return encoding.GetString(Convert.FromBase64String(encodingMessage));
        } catch {
            return encodingMessage;
        }        
    }

    /// <summary>
    /// 암호화
    /// </summary>
    public string EncryptMessage(string encryptText)
    {
        // Uses UTF-16 (Encoding.Unicode), not the UTF-8 of the Base64 helpers; DecryptMessage must
        // use the same encoding to recover the text.
        byte[] plainText = Encoding.Unicode.GetBytes(encryptText);

        try {
            using ( Aes encryptor = Aes.Create() ) {
                // Key and IV come from PBKDF2 over the passphrase. Both methods take 32 bytes for
                // the key and then the next 16 for the IV from one derivation stream. Changing the
                // order or the sizes in only one method breaks decryption.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryDecryKey,
                    new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using ( MemoryStream ms = new MemoryStream() ) {
                    using ( CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write) ) {
                        cs.Write(plainText, 0, plainText.Length);
                        // Closing the CryptoStream writes the final padded block before ms.ToArray
                        // is read; without it the last block would be lost.
                        cs.Close();
                    }
                    encryptText = Convert.ToBase64String(ms.ToArray());
                }
            }
        } catch {
            // Any failure yields null instead of an exception.
            encryptText = null;
        }        
        return encryptText;
    }

    /// <summary>
    /// 복호화
    /// </summary>
    public string DecryptMessage(string decryptText)
    {
        if ( string.IsNullOrEmpty(decryptText) ) {
            return string.Empty;
        }

        // Spaces are turned back into '+', since a Base64 string that went through form or URL
        // decoding has its '+' characters turned into spaces.
        decryptText = decryptText.Replace(" ", "+");
        // There is no try block here. Bad Base64 or a wrong key throws to the caller, unlike
        // EncryptMessage.
        byte[] cipherBytes = Convert.FromBase64String(decryptText);

        using ( Aes encryptor = Aes.Create() ) {
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryDecryKey,
               new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            using ( MemoryStream ms = new MemoryStream() ) {
                using ( CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write) ) {
                    cs.Write(cipherBytes, 0, cipherBytes.Length);
                    cs.Close();
                }
                decryptText = Encoding.Unicode.GetString(ms.ToArray());
            }
        }
        return decryptText;
    }

    /// <summary>
    /// 과거 채팅 로드하기
    /// </summary>
    public void LoadOpenChannelMessages(int messageCount, Action<List<BaseMessage>> onSuccess, Action onFail = null)
    {
        // Unlike sending, a missing channel here does call onFail.
        if ( currentChannel == null ) {
            Debug.LogError("CurrentChannel is null. Init CurrentChannel");
            if ( onFail != null ) {
                onFail();
            }
            return;
        }

        PreviousMessageListQuery previousMessageListQuery = currentChannel.CreatePreviousMessageListQuery();
        previousMessageListQuery.Load(messageCount, true, (List<BaseMessage> messages, SendBirdException e) =>
        {
            if ( IsSendbirdException(e, onFail) ) {
                return;
            }

            if ( onSuccess != null ) {
                onSuccess(messages);
            }
        });
    }

    public void CreateGroupChannel(Action onSuccess, Action onFail)
    {
        GroupChannel.CreateChannelWithUserIds(new List<string> { "test-user-1" }, false, (GroupChannel GroupChannel, SendBirdException e) =>
        {
            if ( e != null ) {
                Debug.LogErrorFormat("{0} - {1}", e.Code, e.Message);

                if ( onFail != null ) {
                    onFail();
                }
                return;
            }

            if ( onSuccess != null ) {
                onSuccess();
            }
        });
    }

    public void LoadGroupChannelChattings()
    {
        PreviousMessageListQuery prevMessageListQuery = currentChannel.CreatePreviousMessageListQuery();
        prevMessageListQuery.Load(30, false, (List<BaseMessage> queryResult, SendBirdException e) =>
        {
            if ( e != null ) {
                Debug.LogErrorFormat("{0} - {1}", e.Code, e.Message);

                return;
            }

            // Only UserMessage results are queued; any other message type in the result is
            // skipped.
            foreach ( var msg in queryResult ) {
                if ( msg is UserMessage ) {
                    chatQueue.Enqueue(msg);
                }
            }
        });
    }

    public void InviteGroupChannel()
    {
    }

    private bool IsSendbirdException(SendBirdException exception)
    {
        return IsSendbirdException(exception, null, null, null);
    }

    /// <summary>
    /// Passing an Action as the second argument selects the onFail overload below, because Action
    /// is more specific than object.
    /// </summary>
    private bool IsSendbirdException(SendBirdException exception, object data)
    {
        return IsSendbirdException(exception, null, null, data);
    }

    private bool IsSendbirdException(SendBirdException exception, Action onNextAction, object data)
    {
        return IsSendbirdException(exception, null, onNextAction, data);
    }

    private bool IsSendbirdException(SendBirdException exception, Action onFail)
    {
        return IsSendbirdException(exception, onFail, null, null);
    }

    /// <summary>
    /// Returns true for any non-null exception, and callers return at once, so their success path
    /// never runs after an error. onFail runs first; the code-specific handler runs only when data
    /// is supplied.
    /// </summary>
    private bool IsSendbirdException(SendBirdException exception, Action onFail, Action onNextAction, object data)
    {
        if ( exception != null ) {
            if ( onFail != null ) {
                onFail();
            }

            if ( data != null ) {
                SendbirdExceptionHandler(exception, onNextAction, data);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// SendBird 예외 처리 
    /// 주의!! sdk에서 lang패키지를 업데이트 한다면 해당 예외처리들도 함께 확인해줘야 함.
    /// </summary>
    /// <param name="e"> 문제가 일어난 exception 객체</param>
    /// <param name="onNextAction"> 별다른 문제가 없다면 이어서 실행 할 함수</param>
    /// <param name="data"> 오픈 채널을 생성할때 필요한 clanId가 보관되어 있는 파라메터</param>
    private void SendbirdExceptionHandler(SendBirdException e, Action onNextAction, object data)
    {
        switch ( e.Code ) {
        // data must be the clan id as a string, as EnterOpenChannel passes it; another type throws
        // on the cast, and non-numeric text throws in long.Parse. onNextAction becomes the success
        // callback of the created and entered channel.
        case 400201: {
            // 없는 오픈 채팅 방을 입장하려고 할 때(Enter Channel fail);
            if ( data != null ) {
                CreateOpenChannel(long.Parse((string)data), onNextAction);
            }
            break;
        }
        // These codes, and any code not listed, are accepted with no further action.
        case 800150: {
            break;
        }
        case 800160: {
            break;
        }
        case 800170: {
            break;
        }
        case 800180: {
            break;
        }
        case 800190: {
            break;
        }
        case 800200: {
            break;
        }
        case 800210: {
            break;
        }
        case 800220: {
            break;
        }
        default:
            break;
        }
    }
    #endregion
}
