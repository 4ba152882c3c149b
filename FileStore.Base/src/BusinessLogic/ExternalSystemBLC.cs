/*
 * Business-logic singleton for the external-system codebook. It adds no rules of its own and only
 * binds the inherited CodebookBLC behaviour to ExternalSystemDAC, whose stored procedure supplies
 * the list.
 */
using Framework.BusinessLogic;

using FileStore.Base.Model;
using FileStore.Base.DataAccess;

namespace FileStore.Base.BusinessLogic
{
    public class ExternalSystemBLC : CodebookBLC<ExternalSystem>
    {

        public static ExternalSystemBLC Instance
        {
            get { return instance; }
        }

        private ExternalSystemBLC()
            : base()
        {
        }


        public override Framework.DataAccess.ICodebookDAC<ExternalSystem> DataAccessComponent
        {
            get { return ExternalSystemDAC.Instance; }
        }

        private static readonly ExternalSystemBLC instance = new ExternalSystemBLC();
    }

}
