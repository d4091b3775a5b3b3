/*
 * Messenger message carrying one string, which recipients read through Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenreDor.Messages
{
    public class StockControlMessage : ValueChangedMessage<string>
    {
        public StockControlMessage(string value) : base(value)
        {
        }
    }
}
