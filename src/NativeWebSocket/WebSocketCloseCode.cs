/*
 * Gives websocket close status codes names, so callers need no raw numbers.
 */
namespace NativeWebSocket
{
    /// <summary>
    /// The close codes of RFC 6455, section 7.4.1.
    /// </summary>
    public enum WebSocketCloseCode
    {
        Normal = 1000,
        Away = 1001,
        ProtocolError = 1002,
        UnsupportedData = 1003,
        Undefined = 1004,
        /// <summary>
        /// 1005 and 1006 must not be sent in a close frame; they only report closures locally.
        /// </summary>
        NoStatus = 1005,
        Abnormal = 1006,
        InvalidData = 1007,
        PolicyViolation = 1008,
        TooBig = 1009,
        MandatoryExtension = 1010,
        ServerError = 1011,
        TlsHandshakeFailure = 1015
    }
}
