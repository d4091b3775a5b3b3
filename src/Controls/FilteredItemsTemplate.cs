namespace ZenreDor.Controls
{
    // PLACEHOLDER: being written (issue 7).
    public class FilteredItemsTemplate
    {
        public Page root { get; set; }
        public object LoadDataTemplate() => new Label();
    }
}
