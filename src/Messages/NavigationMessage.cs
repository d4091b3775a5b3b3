/*
 * Messenger message carrying one string, which recipients read through Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenreDor.Messages
{
    public class NavigationMessage : ValueChangedMessage<string>
    {
        public NavigationMessage(string value) : base(value)
        {
        }
    }
}
