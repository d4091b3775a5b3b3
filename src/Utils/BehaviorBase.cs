/*
 * Base behavior that stores the element it is attached to and keeps its own BindingContext equal
 * to that element's, updating it whenever the element's context changes, so bindings on derived
 * behaviors resolve against the element's view model.
 */
namespace ZenreDor.Utils
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            // Set before BindingContext below, because that assignment runs the overridden
            // OnBindingContextChanged, which reads AssociatedObject.
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
