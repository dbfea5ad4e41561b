/*
 * Holds one chat entry; team name and message default to empty strings and the system type to
 * JOIN.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class ChatModel
    {
        public long actionUserId;
        public ChatMessageType messageType;
        public string teamName = string.Empty;
        public string message = string.Empty;
        public ChatSystemType systemType = ChatSystemType.JOIN;        
    }
}
