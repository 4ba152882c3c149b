/*
 * Calls the running web service over HTTP with hand-built SOAP envelopes that carry a
 * UsernameToken. It then checks the answer, and sometimes the stored data or the log file as well.
 * Call builds and posts each envelope and also reads a fault body from an error response. SaveFile
 * and FileId build the common request parts. The service URL and the log path come from app
 * settings, so the tests need the service running on the same database and log file that FileBLC
 * and the tests use.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using FileStore.Base.BusinessLogic;
using Xunit;

namespace FileStore.Tests
{
    /// <summary>
    /// Calls the running service with SOAP envelopes, as an outside system does.
    /// </summary>
    public class ServiceTests
    {
        private static readonly XNamespace Ns = "http://schema.example/FileStore";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// The namespace of the Security header and of the UsernameToken elements inside it.
        /// </summary>
        private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

        /// <summary>
        /// Returns the answer in the body: the method's response or a soap:Fault.
        /// </summary>
        private static XElement Call(string method, object body, string username = "test", string password = "secret")
        {
            XElement header = new XElement(Soap + "Header", new XElement(Wsse + "Security",
                new XElement(Wsse + "UsernameToken", new XElement(Wsse + "Username", username), new XElement(Wsse + "Password", password))));
            // LINQ to XML ignores null content, so a null username sends no Security header at
            // all.
            XElement envelope = new XElement(Soap + "Envelope", username == null ? null : header,
                new XElement(Soap + "Body", new XElement(Ns + method, body)));
            using (WebClient client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                // The SOAPAction is Ns, a slash and the method name, in quotes.
                client.Headers["SOAPAction"] = "\"" + Ns + "/" + method + "\"";
                string answer;
                try
                {
                    answer = client.UploadString(ConfigurationManager.AppSettings["ServiceUrl"], envelope.ToString());
                }
                catch (WebException e)
                {
                    // WebClient throws on an error status such as a fault's 500, so the fault
                    // envelope is read from the error response instead.
                    answer = new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                }
                // Single requires the body to hold exactly one element, either the response or the
                // soap:Fault.
                return XElement.Parse(answer).Element(Soap + "Body").Elements().Single();
            }
        }

        private static string Value(XElement answer, string name)
        {
            // Finds the first element with this name in Ns at any depth, so a field nested under a
            // status or header needs no path. A fault's faultstring is unqualified and is not
            // matched here.
            return answer.Descendants(Ns + name).First().Value;
        }

        private static int SaveFile(string filename)
        {
            XElement answer = Call("SaveFile", new XElement(Ns + "File",
                new XElement(Ns + "FileHeader", new XElement(Ns + "Filename", filename), new XElement(Ns + "ContentType", "text/plain")),
                new XElement(Ns + "Content", Convert.ToBase64String(new byte[] { 104, 105 }))));
            Assert.Equal("Ok", Value(answer, "Code"));
            return int.Parse(Value(answer, "FileId"));
        }

        private static XElement FileId(int id)
        {
            return new XElement(Ns + "FileId", id);
        }

        [Fact]
        public void SaveFileStoresTheFile()
        {
            int id = SaveFile("save.txt");
            // Reads through the business layer directly, which only works because the test shares
            // the service's database.
            Assert.Equal("save.txt", FileBLC.Instance.Get(id).FileHeader.Filename);
        }

        [Fact]
        public void GetFileAnswersHeaderAndContent()
        {
            XElement answer = Call("GetFile", FileId(SaveFile("get.txt")));
            Assert.Equal("Ok", Value(answer, "Code"));
            Assert.Equal("get.txt", Value(answer, "Filename"));
            Assert.Equal("aGk=", Value(answer, "Content"));
        }

        [Fact]
        public void GetFileHeaderAnswersTheHeader()
        {
            XElement answer = Call("GetFileHeader", FileId(SaveFile("header.txt")));
            Assert.Equal("header.txt", Value(answer, "Filename"));
            Assert.Equal("text/plain", Value(answer, "ContentType"));
            Assert.Equal("2", Value(answer, "ContentLength"));
        }

        [Fact]
        public void GetFileContentAnswersTheContent()
        {
            Assert.Equal("aGk=", Value(Call("GetFileContent", FileId(SaveFile("content.txt"))), "Content"));
        }

        [Fact]
        public void DeleteFileRemovesTheFile()
        {
            int id = SaveFile("delete.txt");
            Assert.Equal("Ok", Value(Call("DeleteFile", FileId(id)), "Code"));
            Assert.Null(FileBLC.Instance.Get(id));
        }

        [Fact]
        public void MissingFileIsAGeneralError()
        {
            // No file has id -1, so the service answers with a GeneralError status in a normal
            // response, not a fault.
            Assert.Equal("GeneralError", Value(Call("GetFileHeader", FileId(-1)), "Code"));
        }

        [Fact]
        public void CallerWithoutAKnownTokenIsRefused()
        {
            // These are three refusals: an unknown user name, whose fault text carries the message
            // checked here, then no Security header, then a wrong password.
            Assert.Contains("Unknown external system.", Call("GetFileHeader", FileId(1), "unknown").Element("faultstring").Value);
            Assert.Equal(Soap + "Fault", Call("GetFileHeader", FileId(1), null).Name);
            Assert.Equal(Soap + "Fault", Call("GetFileHeader", FileId(1), "test", "not the secret").Name);
        }

        [Fact]
        public void CallIsLogged()
        {
            // A fresh name makes sure the line found in the log comes from this call and not from
            // an earlier run.
            string filename = Guid.NewGuid() + ".txt";
            int id = SaveFile(filename);
            // Expects one tab-separated log line that holds the method, the filename, the content
            // type and the content length.
            Assert.Contains("\tSaveFile\t" + filename + "\ttext/plain\t2", System.IO.File.ReadAllText(ConfigurationManager.AppSettings["LogFile"]));

            // Calls at the same moment each log and answer.
            XElement[] answers = new XElement[300];
            // Lifts the per-host connection limit so all 300 calls can be in flight together
            // instead of queuing behind the default limit.
            ServicePointManager.DefaultConnectionLimit = answers.Length;
            // Each thread writes only its own slot, and i is a fresh lambda parameter for each
            // one.
            Thread[] threads = Enumerable.Range(0, answers.Length).Select(i => new Thread(() => answers[i] = Call("GetFileHeader", FileId(id)))).ToArray();
            Array.ForEach(threads, thread => thread.Start());
            Array.ForEach(threads, thread => thread.Join());
            // Every answer must be the response element and not a fault, so a logging clash
            // between calls would show up here.
            Assert.All(answers, answer => Assert.Equal(Ns + "GetFileHeaderResponse", answer.Name));
        }
    }
}
