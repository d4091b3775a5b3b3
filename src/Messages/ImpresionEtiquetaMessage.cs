/*
 * Messenger message carrying one string, which recipients read through Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenreDor.Messages
{
    public class ImpresionEtiquetaMessage : ValueChangedMessage<string>
    {
        public ImpresionEtiquetaMessage(string value) : base(value)
        {
        }
    }
}
