/*
 * Data access for the external-system codebook: the inherited CodebookDAC machinery runs the
 * command built here, and ExternalSystemBLC reaches it through Instance.
 */
using System.Data;
using Framework.DataAccess;
using Framework.DataStore;

using FileStore.Base.Model;

namespace FileStore.Base.DataAccess
{
    public class ExternalSystemDAC : CodebookDAC<ExternalSystem>
    {
        public static ExternalSystemDAC Instance
        {
            get { return instance; }
        }

        private ExternalSystemDAC()
            : base()
        {
        }

        /// <summary>
        /// The list comes back through the output cursor named "Result". Its rows are expected to
        /// carry the columns ExternalSystem.LoadData reads, the password column among them.
        /// </summary>
        public override IDataCommand CreateGetListDataCommand()
        {
            IDataCommand command = DataStore.Instance.CreateCommand(CommandType.StoredProcedure, "EXTERNALSYSTEM_PKG.GetList");
            command.Parameters.Add(DataType.Cursor, ParameterDirection.Output, "Result");

            return command;
        }

        private static readonly ExternalSystemDAC instance = new ExternalSystemDAC();
    }
}
