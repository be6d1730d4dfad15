// Stand-in for Firebase Cloud Messaging (namespace Firebase.Messaging): no messaging service here, so the
// events are never raised by themselves; a test builds the event args and delivers them itself.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>For tests only: hands a registration token to the subscribers.</summary>
        public static void DeliverToken(TokenReceivedEventArgs args) { TokenReceived?.Invoke(null, args); }
        /// <summary>For tests only: hands a message to the subscribers.</summary>
        public static void DeliverMessage(MessageReceivedEventArgs args) { MessageReceived?.Invoke(null, args); }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; private set; }
    }

    /// <summary>A received message; Notification is null for a data-only message.</summary>
    public sealed class FirebaseMessage
    {
        public string From { get; set; }
        public FirebaseNotification Notification { get; set; }
    }

    public sealed class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }
}
