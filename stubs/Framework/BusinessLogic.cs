// Stand-in for the in-house Framework library, which is not in the project: the business logic base classes.
using Framework.DataAccess;
using Framework.Model;

namespace Framework.BusinessLogic
{
    public abstract class DataStoreEntityBLC<T>
    {
        public abstract IDataStoreEntityDAC<T> DataAccessComponent { get; }

        public T Get(int id)
        {
            return DataAccessComponent.Get(id);
        }

        public void Save(T entity)
        {
            DataAccessComponent.Save(entity);
        }

        public void Delete(T entity)
        {
            DataAccessComponent.Delete(entity);
        }
    }

    public abstract class CodebookBLC<T> where T : CodebookItem
    {
        public abstract ICodebookDAC<T> DataAccessComponent { get; }

        /// <summary>
        /// Returns null when no item has the code.
        /// </summary>
        public T Get(string code)
        {
            return DataAccessComponent.GetList().Find(item => item.Code == code);
        }
    }
}
