/*
 * Carries a focus target name from NewItemViewModel to its page through WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenreDor.Messages
{
    public class NewItemMessage : ValueChangedMessage<string>
    {
        public NewItemMessage(string value) : base(value)
        {
        }
    }
}
