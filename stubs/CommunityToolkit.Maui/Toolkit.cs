// Stand-in for CommunityToolkit.Maui (not served here): only the members ZenreDor uses.
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui
{
    /// <summary>
    /// UseMauiCommunityToolkit returns the builder without registering anything, unlike the
    /// toolkit, which sets up its handlers and services there.
    /// </summary>
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Toast : IToast
    {
        /// <summary>
        /// Raised with the text of each toast shown; the device (stubs/AndroidHost) displays it.
        /// </summary>
        public static event Action<string> Mostrado;

        public string Text { get; private init; }
        public ToastDuration Duration { get; private init; }
        public double TextSize { get; private init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
        {
            return new Toast { Text = message, Duration = duration, TextSize = textSize };
        }

        public Task Show(CancellationToken token = default)
        {
            // Show raises Mostrado, ignores the token and completes at once, unlike the toolkit's
            // Toast, which puts up a native toast on the device.
            Mostrado?.Invoke(Text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Colours the Android status bar; there is no status bar to colour here.
    /// </summary>
    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

        public Color StatusBarColor
        {
            get => (Color)GetValue(StatusBarColorProperty);
            set => SetValue(StatusBarColorProperty, value);
        }
    }

    /// <summary>
    /// Runs Command each time the attached element raises the event named by EventName. Command
    /// binds against the element's BindingContext.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        VisualElement elemento;
        System.Reflection.EventInfo evento;
        Delegate manejador;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            elemento = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += AlCambiarContexto;
            evento = bindable.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} no tiene el evento {EventName}");
            manejador = Delegate.CreateDelegate(evento.EventHandlerType, this, nameof(AlOcurrir));
            evento.AddEventHandler(bindable, manejador);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            evento.RemoveEventHandler(bindable, manejador);
            bindable.BindingContextChanged -= AlCambiarContexto;
            elemento = null;
            base.OnDetachingFrom(bindable);
        }

        void AlCambiarContexto(object sender, EventArgs e)
        {
            BindingContext = elemento.BindingContext;
        }

        void AlOcurrir(object sender, EventArgs e)
        {
            // This stub always hands null to Command, unlike the toolkit's behavior, which passes
            // its CommandParameter or the converted event arguments.
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }
    }
}
