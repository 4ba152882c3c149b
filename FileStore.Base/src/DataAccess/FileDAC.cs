/*
 * Maps File entities to the FILE_PKG stored procedures on the shared DataStore. The Create methods
 * build each command's parameter list, and the Prepare overrides fill values after the base class
 * runs. Both refer to parameters by the same strings, so a rename must be made in both places.
 * Listing files is not offered, and the bytes are fetched on their own by GetContent, which File
 * uses as its deferred content loader.
 */
using System;
using System.Data;
using Framework.DataAccess;
using Framework.DataStore;
using Framework.Transactions;

using FileStore.Base.Model;

namespace FileStore.Base.DataAccess
{
    public class FileDAC : DataStoreEntityDAC<File>
    {
        public static FileDAC Instance
        {
            get { return instance; }
        }

        private FileDAC()
            : base()
        {
        }

        /// <summary>
        /// Returns one row by EntityId through the "Result" cursor. File.LoadData reads no content
        /// column from that row, because the bytes come from GetContent.
        /// </summary>
        public override IDataCommand CreateGetEntityDataCommand()
        {
            IDataCommand command = DataStore.Instance.CreateCommand(CommandType.StoredProcedure, "FILE_PKG.GetEntity");
            command.Parameters.Add(DataType.Int32, ParameterDirection.Input, "EntityId");
            command.Parameters.Add(DataType.Cursor, ParameterDirection.Output, "Result");

            return command;
        }

        /// <summary>
        /// Any caller that asks for the full file list gets a NotSupportedException.
        /// </summary>
        public override IDataCommand CreateGetListDataCommand()
        {
            throw new NotSupportedException("FileDAC.CreateGetListDataCommand");
        }

        public override IDataCommand CreateInsertEntityDataCommand()
        {
            IDataCommand command = DataStore.Instance.CreateCommand(CommandType.StoredProcedure, "FILE_PKG.InsertEntity");
            // EntityId and Timestamp are outputs here because the insert procedure assigns both,
            // whereas update and delete send them in.
            command.Parameters.Add(DataType.Int32, ParameterDirection.Output, "EntityId");
            command.Parameters.Add(DataType.String, ParameterDirection.Input, "Filename");
            command.Parameters.Add(DataType.String, ParameterDirection.Input, "ContentType");
            command.Parameters.Add(DataType.Int64, ParameterDirection.Input, "ContentLength");
            command.Parameters.Add(DataType.Blob, ParameterDirection.Input, "Content");
            command.Parameters.Add(DataType.Timestamp, ParameterDirection.Output, "Timestamp");

            return command;
        }

        public override IDataCommand CreateUpdateEntityDataCommand()
        {
            IDataCommand command = DataStore.Instance.CreateCommand(CommandType.StoredProcedure, "FILE_PKG.UpdateEntity");
            command.Parameters.Add(DataType.Int32, ParameterDirection.Input, "EntityId");
            command.Parameters.Add(DataType.String, ParameterDirection.Input, "Filename");
            command.Parameters.Add(DataType.String, ParameterDirection.Input, "ContentType");
            command.Parameters.Add(DataType.Int64, ParameterDirection.Input, "ContentLength");
            command.Parameters.Add(DataType.Blob, ParameterDirection.Input, "Content");
            // Timestamp is InputOutput: the stamp held by the entity goes in, and the value the
            // procedure returns comes back out.
            command.Parameters.Add(DataType.Timestamp, ParameterDirection.InputOutput, "Timestamp");

            return command;
        }

        public override IDataCommand CreateDeleteEntityDataCommand()
        {
            IDataCommand command = DataStore.Instance.CreateCommand(CommandType.StoredProcedure, "FILE_PKG.DeleteEntity");
            command.Parameters.Add(DataType.Int32, ParameterDirection.Input, "EntityId");
            command.Parameters.Add(DataType.Timestamp, ParameterDirection.InputOutput, "Timestamp");

            return command;
        }

        /// <summary>
        /// Only header fields and bytes are set here, since EntityId and Timestamp are outputs of
        /// this command. Content must be non-null, because its Length is read for ContentLength.
        /// </summary>
        public override void PrepareInsertEntity(File entity, IDataCommand command)
        {
            base.PrepareInsertEntity(entity, command);

            command.Parameters["Filename"].Value = entity.FileHeader.Filename;
            command.Parameters["ContentType"].Value = entity.FileHeader.ContentType;
            command.Parameters["ContentLength"].Value = entity.Content.Length;
            command.Parameters["Content"].Value = entity.Content;
        }

        /// <summary>
        /// As on insert, ContentLength is taken from the byte array itself rather than from
        /// FileHeader.ContentLength, so a header value that disagrees with it is ignored.
        /// </summary>
        public override void PrepareUpdateEntity(File entity, IDataCommand command)
        {
            base.PrepareUpdateEntity(entity, command);

            command.Parameters["Filename"].Value = entity.FileHeader.Filename;
            command.Parameters["ContentType"].Value = entity.FileHeader.ContentType;
            command.Parameters["ContentLength"].Value = entity.Content.Length;
            command.Parameters["Content"].Value = entity.Content;
        }

        public override void PrepareDeleteEntity(File entity, IDataCommand command)
        {
            base.PrepareDeleteEntity(entity, command);

            // EntityId is set from entity.Id after the base call, so this value replaces anything
            // the base assigned to that parameter.
            command.Parameters["EntityId"].Value = entity.Id;
        }

        /// <summary>
        /// Reads one file's bytes by id, apart from the entity load. The command is built fresh on
        /// each call instead of by a Create method. Only the first row is read, and the result is
        /// null when the cursor yields no row.
        /// </summary>
        public byte[] GetContent(int id)
        {
            IDataCommand command = DataStore.Instance.CreateCommand(CommandType.StoredProcedure, "FILE_PKG.GetContent");
            command.Parameters.Add(DataType.Int32, ParameterDirection.Input, "EntityId");
            command.Parameters.Add(DataType.Cursor, ParameterDirection.Output, "Result");

            command.Parameters["EntityId"].Value = id;

            byte[] result = null;

            using (TransactionContext context = TransactionContextFactory.EnterContext(TransactionAffinity.NoDistributed))
            {
                using (Framework.DataStore.IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                        result = reader.GetByteArray(Utils.GetFullColumnName(null, "content"));
                }

                // The read runs in a context that allows no distributed transaction. This vote is
                // reached only if the read did not throw.
                context.VoteCommit();
            }

            return result;
        }

        private static readonly FileDAC instance = new FileDAC();
    }
}
