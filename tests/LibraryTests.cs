/*
 * Runs the file business logic against the database: it saves, reads, updates and deletes a file,
 * expects a save or delete with an outdated timestamp to be refused, and looks up an external
 * system by code.
 */
using System.Data.Common;
using System.Text;
using FileStore.Base.BusinessLogic;
using FileStore.Base.Model;
using Xunit;

namespace FileStore.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Builds an unsaved file without setting ContentLength, so the tests below expect the
        /// stored header to report the UTF-8 byte count, such as 5 for "first".
        /// </summary>
        private static File NewFile(string content)
        {
            return new File { FileHeader = new FileHeader { Filename = "a.txt", ContentType = "text/plain" }, Content = Encoding.UTF8.GetBytes(content) };
        }

        [Fact]
        public void FileIsSavedReadUpdatedAndDeleted()
        {
            File file = NewFile("first");
            FileBLC.Instance.Save(file);

            // file.Id is read after Save, so this relies on the insert giving the new file its id.
            File loaded = FileBLC.Instance.Get(file.Id);
            Assert.Equal("a.txt", loaded.FileHeader.Filename);
            Assert.Equal(5, loaded.FileHeader.ContentLength);
            Assert.Equal("first", Encoding.UTF8.GetString(loaded.Content));

            // The loaded file is already stored, so this Save is an update, and ContentLength
            // follows the new content: "second" is 6 bytes.
            loaded.FileHeader.Filename = "b.txt";
            loaded.Content = Encoding.UTF8.GetBytes("second");
            FileBLC.Instance.Save(loaded);
            File updated = FileBLC.Instance.Get(file.Id);
            Assert.Equal("b.txt", updated.FileHeader.Filename);
            Assert.Equal(6, updated.FileHeader.ContentLength);
            Assert.Equal("second", Encoding.UTF8.GetString(updated.Content));

            FileBLC.Instance.Delete(updated);
            // Getting a deleted id answers null rather than throwing.
            Assert.Null(FileBLC.Instance.Get(file.Id));
        }

        [Fact]
        public void StaleTimestampIsRefused()
        {
            File file = NewFile("one");
            FileBLC.Instance.Save(file);
            // This copy is read before the second save, so it keeps the first timestamp.
            File stale = FileBLC.Instance.Get(file.Id);
            file.Content = Encoding.UTF8.GetBytes("two");
            FileBLC.Instance.Save(file);

            // The content is read on first access, so it is already the new one.
            Assert.Equal("two", Encoding.UTF8.GetString(stale.Content));
            // Both calls still carry the outdated timestamp, so the database refuses them.
            Assert.ThrowsAny<DbException>(() => FileBLC.Instance.Save(stale));
            Assert.ThrowsAny<DbException>(() => FileBLC.Instance.Delete(stale));
            // After its Save, file holds the current stamp, so this delete goes through.
            FileBLC.Instance.Delete(file);
        }

        [Fact]
        public void ExternalSystemIsFoundByCode()
        {
            // Expects the database to hold an external system with the code "test", while an
            // unknown code gives null.
            Assert.Equal("test", ExternalSystemBLC.Instance.Get("test").Code);
            Assert.Null(ExternalSystemBLC.Instance.Get("unknown"));
        }
    }
}
