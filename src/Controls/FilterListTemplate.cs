namespace ZenreDor.Controls
{
    // PLACEHOLDER: being written (issue 7).
    public class FilterListTemplate
    {
        public Page root { get; set; }
        public object LoadDataTemplate() => new ViewCell { View = new Label() };
    }
}
