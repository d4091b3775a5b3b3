/*
 * Messenger message whose Value is one Tarea, read by recipients through Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using ZenreDor.Models;

namespace ZenreDor.Messages
{
    public class SyncTaskMessage : ValueChangedMessage<Tarea>
    {
        public SyncTaskMessage(Tarea value) : base(value)
        {
        }
    }
}
