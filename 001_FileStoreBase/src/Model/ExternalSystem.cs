using Framework.Model;

namespace FileStore.Base.Model
{
    /// <summary>
    /// One entry of the outside systems list; all its fields come from CodebookItem.
    /// </summary>
    public class ExternalSystem : CodebookItem
    {
        public ExternalSystem()
            : base()
        {
        }
    }
}
