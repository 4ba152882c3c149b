/*
 * Business-logic singleton for stored files. Every inherited DataStoreEntityBLC operation is
 * routed to FileDAC, so the stored procedures and parameter mapping there decide what each call
 * does.
 */
using Framework.BusinessLogic;
using Framework;

using FileStore.Base.Model;
using FileStore.Base.DataAccess;
using Framework.Model;
using Framework.DataAccess;

namespace FileStore.Base.BusinessLogic
{
    public class FileBLC : DataStoreEntityBLC<File>
    {
        public static FileBLC Instance
        {
            get { return instance; }
        }

        private FileBLC()
            : base()
        {
        }

        public override IDataStoreEntityDAC<File> DataAccessComponent
        {
            get { return FileDAC.Instance; }
        }

        private static readonly FileBLC instance = new FileBLC();
    }
}
