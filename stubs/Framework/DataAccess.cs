// Stand-in for the in-house Framework library, which is not in the project: the data access base classes.
using System;
using System.Collections.Generic;
using Framework.DataStore;
using Framework.Model;

namespace Framework.DataAccess
{
    public static class Utils
    {
        public static string GetFullColumnName(string prefix, string name)
        {
            return prefix + name;
        }
    }

    public interface IDataStoreEntityDAC<T>
    {
        T Get(int id);
        void Save(T entity);
        void Delete(T entity);
    }

    public interface ICodebookDAC<T>
    {
        List<T> GetList();
    }

    /// <summary>
    /// Runs the commands a derived class creates; ids and stamps travel in the parameters "EntityId" and
    /// "Timestamp".
    /// </summary>
    public abstract class DataStoreEntityDAC<T> : IDataStoreEntityDAC<T> where T : class, IDataStoreEntity, new()
    {
        public abstract IDataCommand CreateGetEntityDataCommand();
        public abstract IDataCommand CreateGetListDataCommand();
        public abstract IDataCommand CreateInsertEntityDataCommand();
        public abstract IDataCommand CreateUpdateEntityDataCommand();
        public abstract IDataCommand CreateDeleteEntityDataCommand();

        public virtual void PrepareInsertEntity(T entity, IDataCommand command)
        {
        }

        public virtual void PrepareUpdateEntity(T entity, IDataCommand command)
        {
            command.Parameters["EntityId"].Value = entity.Id;
            command.Parameters["Timestamp"].Value = entity.DataStoreStamp.Timestamp;
        }

        public virtual void PrepareDeleteEntity(T entity, IDataCommand command)
        {
            command.Parameters["Timestamp"].Value = entity.DataStoreStamp.Timestamp;
        }

        /// <summary>
        /// Returns null when no row matches the id.
        /// </summary>
        public T Get(int id)
        {
            IDataCommand command = CreateGetEntityDataCommand();
            command.Parameters["EntityId"].Value = id;
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                    return null;
                T entity = new T();
                entity.LoadData(reader, null);
                return entity;
            }
        }

        /// <summary>
        /// Inserts an entity that is not stored yet, else updates it; either way it takes its new stamp.
        /// </summary>
        public void Save(T entity)
        {
            bool insert = !entity.IsStored;
            IDataCommand command = insert ? CreateInsertEntityDataCommand() : CreateUpdateEntityDataCommand();
            if (insert)
                PrepareInsertEntity(entity, command);
            else
                PrepareUpdateEntity(entity, command);

            command.ExecuteNonQuery();

            if (insert)
                entity.Id = Convert.ToInt32(command.Parameters["EntityId"].Value);
            entity.DataStoreStamp = new DataStoreStamp((DateTime)command.Parameters["Timestamp"].Value);
        }

        public void Delete(T entity)
        {
            IDataCommand command = CreateDeleteEntityDataCommand();
            PrepareDeleteEntity(entity, command);
            command.ExecuteNonQuery();
        }
    }

    public abstract class CodebookDAC<T> : ICodebookDAC<T> where T : CodebookItem, new()
    {
        public abstract IDataCommand CreateGetListDataCommand();

        public List<T> GetList()
        {
            List<T> list = new List<T>();
            using (IDataReader reader = CreateGetListDataCommand().ExecuteReader())
            {
                while (reader.Read())
                {
                    T item = new T();
                    item.LoadData(reader, null);
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
