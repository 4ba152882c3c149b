/*
 * Holds the one IDataStore that every data-access class here shares, built once from the
 * "FileStore.ConnectionString" connection-string entry when the type is first used.
 */
using System.Configuration;
using Framework.DataStore;

namespace FileStore.Base.DataAccess
{
    public class DataStore
    {
        public static IDataStore Instance
        {
            get { return instance; }
        }

        private DataStore()
        {
        }

        private static readonly IDataStore instance = DataStoreFactory.Construct(ConfigurationManager.ConnectionStrings["FileStore.ConnectionString"]);
    }
}
