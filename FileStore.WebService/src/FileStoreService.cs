/*
 * Exposes a SOAP web service that saves, reads and deletes stored files through FileBLC, with
 * callers authenticated by WSE username tokens. CustomUsernameTokenManager looks up the calling
 * external system by user name and hands its password back to WSE as the shared secret. Each web
 * method follows the same path: log the input, preset its out values and an Ok status, call
 * FileBLC, then turn any exception into an InvalidArgument or GeneralError status rather than a
 * SOAP fault. WriteLog appends one tab-separated line per call to an optional log file, serialised
 * by a lock shared by all service instances.
 */
using System;
using System.Text;
using System.Web.Services;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using System.Configuration;

using Framework.WebService;
using FileStore.Base.BusinessLogic;
using FileStore.Base.Model;
using Microsoft.Web.Services3.Security.Tokens;
using File = FileStore.Base.Model.File;

namespace FileStore.WebService 
{
    public class CustomUsernameTokenManager : UsernameTokenManager
    {
        /// <summary>
        /// WSE calls this with the incoming token and checks the token's password against the
        /// string returned here, so the stored password is the secret and is never compared in this
        /// code.
        /// </summary>
        protected override string AuthenticateToken(UsernameToken token)
        {
            // Get the external system.
            var externalSystem = ExternalSystemBLC.Instance.Get(token.Username);
            // An unknown user name throws, so no secret is returned and the request cannot
            // authenticate.
            if (externalSystem == null)
            {
                throw new UnauthorizedAccessException("Unknown external system.");
            }

            // Return the system's password as shared secret.
            return externalSystem.Password;
        }
    }

    /// <summary>
    /// WSE applies the policy named here to requests for this service.
    /// </summary>
    [WebService(Namespace = "http://schema.example/FileStore")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [Microsoft.Web.Services3.Policy("FileStoreWebServicePolicy")]
    public class FileStoreService : System.Web.Services.WebService
    {
        [WebMethod]
        [return: XmlElement(ElementName = "Status")]
        public Status SaveFile([XmlElement(ElementName = "File")] File file, [XmlElement(ElementName = "FileId")] out int fileId)
        {
            // Save input to log.
            WriteLog("SaveFile" + "\t" + file?.FileHeader?.Filename + "\t" + file?.FileHeader?.ContentType + "\t" + file?.FileHeader?.ContentLength);
            // Out parameters must be assigned on every path, including the catch blocks, so 0 is
            // the value callers get when the save fails.
            fileId = 0;
            Status status = new Status(Status.StatusCode.Ok);
            try
            {
                // Execute.
                FileBLC.Instance.Save(file);

                // Assign output.
                fileId = file.Id;
            }
            catch (ArgumentException e)
            {
                // This catch must stay before the general one: C# rejects a catch for a base type
                // ahead of a more specific one, and without it argument errors would be reported
                // as GeneralError.
                status = new Status(Status.StatusCode.InvalidArgument);
                status.AddMessage(Framework.Message.MessageSeverity.Error, "ARGUMENTEXCEPTION", e.ToString());
            }
            catch (Exception e)
            {
                // Any other failure becomes a GeneralError status with the full exception text, so
                // callers always receive a Status and never a fault.
                status = new Status(Status.StatusCode.GeneralError);
                status.AddMessage(Framework.Message.MessageSeverity.Fatal, "EXCEPTION", e.ToString());
            }
            return status;
        }

        [WebMethod]
        [return: XmlElement(ElementName = "Status")]
        public Status GetFile([XmlElement(ElementName = "FileId")] int fileId, [XmlElement(ElementName = "File")] out File file)
        {
            // Save input to log.
            WriteLog("GetFile" + "\t" + fileId);
            // A failed lookup leaves file null, so callers should check the status before reading
            // it.
            file = null;
            Status status = new Status(Status.StatusCode.Ok);
            try
            {
                // Execute.
                file = FileBLC.Instance.Get(fileId);
            }
            catch (ArgumentException e)
            {
                status = new Status(Status.StatusCode.InvalidArgument);
                status.AddMessage(Framework.Message.MessageSeverity.Error, "ARGUMENTEXCEPTION", e.ToString());
            }
            catch (Exception e)
            {
                status = new Status(Status.StatusCode.GeneralError);
                status.AddMessage(Framework.Message.MessageSeverity.Fatal, "EXCEPTION", e.ToString());
            }
            return status;
        }

        [WebMethod]
        [return: XmlElement(ElementName = "Status")]
        public Status GetFileHeader([XmlElement(ElementName = "FileId")] int fileId, [XmlElement(ElementName = "FileHeader")] out FileHeader fileHeader)
        {
            // Save input to log.
            WriteLog("GetFileHeader" + "\t" + fileId);
            // If Get returns null, reading FileHeader throws NullReferenceException, which the
            // general catch reports as GeneralError with fileHeader still null.
            fileHeader = null;
            Status status = new Status(Status.StatusCode.Ok);
            try
            {
                // Execute.
                var file = FileBLC.Instance.Get(fileId);

                // Assign output.
                fileHeader = file.FileHeader;
            }
            catch (ArgumentException e)
            {
                status = new Status(Status.StatusCode.InvalidArgument);
                status.AddMessage(Framework.Message.MessageSeverity.Error, "ARGUMENTEXCEPTION", e.ToString());
            }
            catch (Exception e)
            {
                status = new Status(Status.StatusCode.GeneralError);
                status.AddMessage(Framework.Message.MessageSeverity.Fatal, "EXCEPTION", e.ToString());
            }
            return status;
        }

        /// <summary>
        /// Loads the whole file through FileBLC and returns only its Content bytes.
        /// </summary>
        [WebMethod]
        [return: XmlElement(ElementName = "Status")]
        public Status GetFileContent([XmlElement(ElementName = "FileId")] int fileId, [XmlElement(ElementName = "Content")] out Byte[] content)
        {
            // Save input to log.
            WriteLog("GetFileContent" + "\t" + fileId);
            // Stays null when the lookup fails.
            content = null;
            Status status = new Status(Status.StatusCode.Ok);
            try
            {
                // Execute.
                var file = FileBLC.Instance.Get(fileId);

                // Assign output.
                content = file.Content;
            }
            catch (ArgumentException e)
            {
                status = new Status(Status.StatusCode.InvalidArgument);
                status.AddMessage(Framework.Message.MessageSeverity.Error, "ARGUMENTEXCEPTION", e.ToString());
            }
            catch (Exception e)
            {
                status = new Status(Status.StatusCode.GeneralError);
                status.AddMessage(Framework.Message.MessageSeverity.Fatal, "EXCEPTION", e.ToString());
            }
            return status;
        }

        [WebMethod]
        [return: XmlElement(ElementName = "Status")]
        public Status DeleteFile([XmlElement(ElementName = "FileId")] int fileId)
        {
            // Save input to log.
            WriteLog("DeleteFile" + "\t" + fileId);
            // Deletion is a two-step process: the file is first fetched by id, and the loaded
            // object is then passed to Delete.
            Status status = new Status(Status.StatusCode.Ok);
            try
            {
                // Get the file.
                var file = FileBLC.Instance.Get(fileId);

                // Delete.
                FileBLC.Instance.Delete(file);
            }
            catch (ArgumentException e)
            {
                status = new Status(Status.StatusCode.InvalidArgument);
                status.AddMessage(Framework.Message.MessageSeverity.Error, "ARGUMENTEXCEPTION", e.ToString());
            }
            catch (Exception e)
            {
                status = new Status(Status.StatusCode.GeneralError);
                status.AddMessage(Framework.Message.MessageSeverity.Fatal, "EXCEPTION", e.ToString());
            }
            return status;
        }

        /// <summary>
        /// Appends one line of the form "&lt;local time&gt;\t&lt;message&gt;" to the configured log
        /// file, and is called at the start of each web method before any business call.
        /// </summary>
        private void WriteLog(string message)
        {
            // When the "LogFile" setting is missing or empty, logging is skipped entirely.
            string logFile = ConfigurationManager.AppSettings["LogFile"];
            if (!string.IsNullOrEmpty(logFile))
            {
                // One request at a time: a second open of the file fails while another holds it.
                lock (logLock)
                {
                    // The second argument, true, opens the file in append mode and creates it if
                    // it is absent. The file is reopened on each call, so the lock is held only
                    // for the time of a single write.
                    using (StreamWriter sw = new StreamWriter(logFile, true, Encoding.Default))
                    {
                        sw.WriteLine(DateTime.Now.ToString("s") + "\t" + message);
                        sw.Close();
                    }
                }
            }
        }

        /// <summary>
        /// A static field, so one lock is shared by every per-request instance of the service
        /// within the process.
        /// </summary>
        private static readonly object logLock = new object();
    }
}
