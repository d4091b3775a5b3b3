/*
 * Messenger message whose Value is one ConteoCab instance, read by recipients through Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using ZenreDor.Models;

namespace ZenreDor.Messages
{
    public class SyncInventoryCountMessage : ValueChangedMessage<ConteoCab>
    {
        public SyncInventoryCountMessage(ConteoCab value) : base(value)
        {
        }
    }
}
