namespace Valvador.WebSocket
{
    /// <summary>
    /// These are the four-bit opcodes of a frame header. 0x3–0x7 and 0xB–0xF have no member here,
    /// and values from 0x8 upward are control frames.
    /// </summary>
    public enum WebSocketOpcodes : byte
    {
        Continuation  = 0x0,
        Text          = 0x1,
        Binary        = 0x2,

        /// <summary>Frame in which a Status code and a Reason can be sent.</summary>
        ConnectionClose = 0x8,

        Ping = 0x9,
        Pong = 0xA
    }

    /// <summary>
    /// Connecting is 0, so it is the default state.
    /// </summary>
    public enum WebSocketStates : ushort
    {
        /// <summary>The connection is not yet open.</summary>
        Connecting,

        /// <summary>The connection is performing a handshake.</summary>
        Handshaking,

        /// <summary>The connection is open and ready to communicate.</summary>
        Open,

        /// <summary>The connection is in the process of closing.</summary>
        Closing,

        /// <summary>The connection is closed or couldn't be opened.</summary>
        Closed
    }

    /// <summary>
    /// Status code in close control frame that explains the reason of connection close.
    /// It's described in https://tools.ietf.org/html/rfc6455#section-7.4
    /// </summary>
    public enum WebSocketStatusCodes : ushort
    {
        /// <summary>
        /// 1004 has no member. 4000 and 4001 fall in the 4000–4999 range that the protocol leaves
        /// to applications.
        /// </summary>
        Normal            = 1000,
        GoingAway         = 1001,
        ProtocolError     = 1002,
        Unsupported       = 1003,
        /// <summary>This status code shouldn't be sent! Used by the interface.</summary>
        NoStatus          = 1005,
        /// <summary>This status code shouldn't be sent! Used by the interface.</summary>
        Abnormal          = 1006,
        InconsistentData  = 1007,
        ViolatePolicy     = 1008,
        TooLarge          = 1009,

        ClientError       = 4000,
        UncleanClose      = 4001,
    }
}
