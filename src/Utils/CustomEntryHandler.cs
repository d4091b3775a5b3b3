/*
 * Android entry handler that listens to the native editor action and raises the entry's Completed
 * event for most IME actions, skipping Go.
 */
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Handlers;

namespace ZenreDor.Utils
{
    class CustomEntryHandler : EntryHandler
    {
        protected override void ConnectHandler(AppCompatEditText platformView)
        {
            base.ConnectHandler(platformView);
            platformView.EditorAction += OnEditorAction;
        }

        protected override void DisconnectHandler(AppCompatEditText platformView)
        {
            base.DisconnectHandler(platformView);
            platformView.EditorAction -= OnEditorAction;
        }

        void OnEditorAction(object sender, Android.Widget.TextView.EditorActionEventArgs e)
        {
            var actionId = e.ActionId;
            var evt = e.Event;

            // Go, or a hardware Enter key released with no IME action, returns here without
            // raising Completed or touching Handled.
            if (actionId == Android.Views.InputMethods.ImeAction.Go ||
                (actionId == Android.Views.InputMethods.ImeAction.ImeNull &&
                 evt?.KeyCode == Android.Views.Keycode.Enter &&
                 evt?.Action == Android.Views.KeyEventActions.Up))
            {
                return;
            }

            // Any remaining action other than ImeNull, such as Done or Next, raises Completed
            // once. Other ImeNull events, such as the Enter key-down, are only marked handled.
            if (actionId != Android.Views.InputMethods.ImeAction.ImeNull)
                VirtualView?.Completed();
            e.Handled = true;
        }
    }

}
