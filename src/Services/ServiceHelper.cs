/*
 * Gives static access to the MAUI app's dependency injection container, so code without
 * constructor injection can resolve services.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;

namespace ZenreDor.Services
{
    public static class ServiceHelper
    {
        // Propiedad para obtener el proveedor de servicios global
        public static IServiceProvider Current
        {
            get
            {
                // IPlatformApplication.Current must already be set by app startup, or this access
                // fails with a null reference.
                return IPlatformApplication.Current.Services;
            }
        }

        public static TService GetService<TService>()
        {
            // This extension returns default, meaning null for reference types, when the service
            // is not registered, instead of throwing as GetRequiredService would.
            return Current.GetService<TService>();
        }
    }
}
