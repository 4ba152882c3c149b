// Stand-in for the in-house Framework library, which is not in the project: the model base types.
using System;
using Framework.DataAccess;
using Framework.DataStore;

namespace Framework.Model
{
    public delegate T Func<T>();

    public interface IDataStoreEntity
    {
        int Id { get; set; }
        bool IsStored { get; }
        DataStoreStamp DataStoreStamp { get; set; }
        void LoadData(IDataRecord record, string prefix);
    }

    /// <summary>
    /// The time of the last change, which the database checks on update and delete.
    /// </summary>
    public class DataStoreStamp
    {
        public DataStoreStamp(DateTime timestamp)
        {
            Timestamp = timestamp;
        }

        public DateTime Timestamp { get; private set; }
    }

    public interface IValueHolder<T>
    {
        T Data { get; }
    }

    /// <summary>
    /// Holds a value, or the delegate that loads it once, on first read.
    /// </summary>
    public class ValueHolder<T> : IValueHolder<T>
    {
        private T data;
        private Func<T> load;

        public ValueHolder(T data)
        {
            this.data = data;
        }

        public ValueHolder(Func<T> load)
        {
            this.load = load;
        }

        public T Data
        {
            get
            {
                if (load != null)
                {
                    data = load();
                    load = null;
                }
                return data;
            }
        }
    }

    /// <summary>
    /// One entry of a lookup list, found by its code.
    /// </summary>
    public class CodebookItem
    {
        public string Code { get; set; }

        public virtual void LoadData(IDataRecord record, string prefix)
        {
            Code = record.GetString(Utils.GetFullColumnName(prefix, "code"));
        }
    }
}
