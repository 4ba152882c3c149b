/*
 * Holds one stored file: its id, DataStoreStamp, FileHeader and bytes, with the bytes kept in an
 * IValueHolder so LoadData can attach a loader in place of the data. LoadData fills the header
 * from a row and installs a holder whose delegate calls FileDAC.GetContent with this object's Id.
 * Setting Content directly marks the object modified and keeps FileHeader.ContentLength in step.
 * In XML, only FileHeader and Content are written.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using Framework.Model;
using Framework.DataStore;
using Framework.DataAccess;

using FileStore.Base.DataAccess;

namespace FileStore.Base.Model
{
    [Serializable()]
    public class File : IDataStoreEntity
    {
        #region Attributes

        /// <summary>
        /// Unique identifier pk for File object.
        /// </summary>
        private int id;

        /// <summary>
        /// Contains the last modified datetime and the timestamp used for concurrency
        /// </summary>
        private DataStoreStamp dataStoreStamp;

        private FileHeader fileHeader;

        private IValueHolder<byte[]> content;

        #endregion // Attributes


        public File()
            : base()
        {
            // The header is created here because the Content setter writes
            // fileHeader.ContentLength without a null check.
            fileHeader = new FileHeader();
        }

        #region Properties

        [XmlIgnore()]
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        private bool isValid = true;

        [XmlIgnore()]
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }

            set
            {
                this.isValid = value;
            }
        }

        private bool isModified;

        [XmlIgnore()]
        public bool IsModified
        {
            get { return isModified; }
            set { isModified = value; }
        }

        [XmlIgnore()]
        public bool IsStored
        {
            get
            {
                // True once a stamp is present, which LoadData sets. A new File has none until one
                // is assigned.
                return (this.dataStoreStamp != null);
            }
        }

        [XmlIgnore()]
        public DataStoreStamp DataStoreStamp
        {
            get { return dataStoreStamp; }
            set { dataStoreStamp = value; }
        }

        [XmlElement(ElementName = "FileHeader")]
        public FileHeader FileHeader
        {
            get { return fileHeader; }
            set { fileHeader = value; }
        }

        [DataObjectField(false)]
        [XmlElement(ElementName = "Content")]
        public byte[] Content
        {
            // Null when no holder has been set, for example on a newly constructed File.
            get { return this.content != null ? this.content.Data : null; }
            set
            {
                content = new ValueHolder<byte[]>(value);
                IsModified = true;
                // Example: assigning a 1,024-byte array sets ContentLength to 1024, and assigning
                // null stores a holder of null and sets it to 0.
                fileHeader.ContentLength = value != null ? value.Length : 0;
            }
        }

        [XmlIgnore()]
        public IValueHolder<byte[]> ContentHolder
        {
            // Unlike Content, this setter leaves IsModified and FileHeader.ContentLength
            // untouched.
            set { this.content = value; }
        }

        #endregion // Properties

        public virtual void LoadData(IDataRecord record, string prefix)
        {
            Id = record.GetInt32(Utils.GetFullColumnName(prefix, "entity_id")).Value;

            DataStoreStamp = new DataStoreStamp(record.GetDateTime(Utils.GetFullColumnName(prefix, "lastmodifiedat")).Value);

            FileHeader.Filename = record.GetString(Utils.GetFullColumnName(prefix, "filename"));
            FileHeader.ContentType = record.GetString(Utils.GetFullColumnName(prefix, "contenttype"));
            FileHeader.ContentLength = record.GetInt32(Utils.GetFullColumnName(prefix, "contentlength")).Value;

            // The delegate reads Id when it runs, not at this point.
            ContentHolder = new ValueHolder<byte[]>(new Framework.Model.Func<byte[]>(LoadContent));
        }

        private byte[] LoadContent() { return FileDAC.Instance.GetContent(this.Id); }
    }
}
