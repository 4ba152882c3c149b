/*
 * Serializable header of a stored file, holding its name, content type and byte count. It is
 * written as XML elements of the same names and filled by File.LoadData.
 */
using System;
using System.Xml.Serialization;

namespace FileStore.Base.Model
{
    [Serializable()]
    public class FileHeader
    {
        #region Attributes

        private string filename;

        private string contentType;

        private int contentLength;

        #endregion // Attributes

        #region Properties

        [XmlElement(ElementName = "Filename")]
        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        [XmlElement(ElementName = "ContentType")]
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        /// <summary>
        /// File's Content setter keeps this equal to the array length, and LoadData takes it from
        /// the contentlength column. Nothing in this class checks that the two agree.
        /// </summary>
        [XmlElement(ElementName = "ContentLength")]
        public int ContentLength
        {
            get { return contentLength; }
            set { contentLength = value; }
        }

        #endregion // Properties
    }
}
