using Framework.Model;
using Framework.DataStore;
using Framework.DataAccess;

namespace FileStore.Base.Model
{
    /// <summary>
    /// One entry of the outside systems list: the fields of CodebookItem and the system's password.
    /// </summary>
    public class ExternalSystem : CodebookItem
    {
        public ExternalSystem()
            : base()
        {
        }

        /// <summary>
        /// The shared secret that the system's calls carry as their password.
        /// </summary>
        public string Password { get; set; }

        public override void LoadData(IDataRecord record, string prefix)
        {
            base.LoadData(record, prefix);
            Password = record.GetString(Utils.GetFullColumnName(prefix, "password"));
        }
    }
}
