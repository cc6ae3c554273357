/*
 * Builds multipart bodies by hand and runs them through Program.Parse with a fake worker request,
 * checking fields, files, temporary storage, progress and failure. Parts are written as raw CRLF
 * text around one fixed boundary. Most bodies reach the parser with their first 512 bytes
 * preloaded; the unknown-length request and the plain stream copy set their own preload.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DiskFileUpload;
using UploadDemo;
using Xunit;

namespace Tests
{
    public class UploadTests
    {
        const string Boundary = "----testBoundary42";

        static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Returns only the part's headers and the blank line that ends them; the caller appends
        /// the file bytes and then a CRLF before the next delimiter.
        /// </summary>
        static string FilePart(string name, string fileName, string contentType)
        {
            return "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName
                + "\"\r\nContent-Type: " + contentType + "\r\n\r\n";
        }

        static string FieldPart(string name, string value)
        {
            // The trailing CRLF, followed by the next part's leading dashes, forms the delimiter
            // that ends this value.
            return "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n";
        }

        static UploadFiles Parse(byte[] body)
        {
            return Program.Parse(new BodyWorkerRequest(body, 512), Boundary);
        }

        [Fact]
        public void BodySplitsIntoFieldsAndFiles()
        {
            // i * 7 cast to a byte runs through all 256 values in every 256 bytes, since 7 and 256
            // share no factor, so CR, LF and dash bytes inside the file must pass through
            // unaltered.
            byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            // The first field value has non-ASCII characters, checking that fields are decoded as
            // UTF-8, the encoding Parse gives the upload.
            byte[] body = Bytes(FieldPart("title", "标题 one") + FilePart("file", "data.bin", "application/x-test"))
                .Concat(data).Concat(Bytes("\r\n" + FieldPart("note", "two") + "--" + Boundary + "--\r\n")).ToArray();
            UploadFiles files = Parse(body);
            string temp;
            using (files)
            {
                Assert.Equal(3, files.Count);
                Assert.Equal("标题 one", files[0].Value);
                Assert.Equal("two", files[2].Value);
                FileItem file = files[1];
                Assert.False(file.IsFormField);
                Assert.Equal("data.bin", file.FileName);
                Assert.Equal("application/x-test", file.ContentType);
                Assert.Equal(data, File.ReadAllBytes(file.TempFullPath));
                // With the total length known, reading the whole body reports 100 percent.
                Assert.Equal(100, files.CompletePercent);
                temp = file.TempFullPath;
            }
            // Disposing the collection has removed the file part's temporary file.
            Assert.False(File.Exists(temp));
        }

        [Fact]
        public void PreambleBeforeTheFirstBoundaryIsSkipped()
        {
            using (UploadFiles files = Parse(Bytes("This is the preamble.\r\n" + FieldPart("a", "b") + "--" + Boundary + "--\r\n")))
            {
                // The preamble before the first delimiter yields no item; Single fails if it does.
                Assert.Equal("a", files.Cast<FileItem>().Single().Name);
                Assert.Equal("b", files[0].Value);
            }
        }

        [Fact]
        public void BoundaryCutAcrossABufferRefillIsFound()
        {
            // With 512 bytes preloaded and a 64 KiB buffer, the second refill starts where the
            // delimiter below begins three bytes before the end of the first full buffer.
            string header = FilePart("big", "big.bin", "application/octet-stream");
            int delimiter = ("\r\n--" + Boundary).Length;
            // The boundary has 18 characters, so the delimiter has 22; header plus data then end
            // at byte 512 + 65536 - 25 = 66023 of the body, which is where the delimiter starts.
            int length = 512 + 64 * 1024 - delimiter - 3 - header.Length;
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)(i % 251)).ToArray();
            byte[] body = Bytes(header).Concat(data).Concat(Bytes("\r\n--" + Boundary + "--\r\n")).ToArray();
            using (UploadFiles files = Parse(body))
            {
                Assert.Equal(data, File.ReadAllBytes(files[0].TempFullPath));
            }
        }

        class UnknownLengthRequest : BodyWorkerRequest
        {
            /// <summary>
            /// A preload of 0 sends the whole body through ReadEntityBody.
            /// </summary>
            public UnknownLengthRequest(byte[] body) : base(body, 0) { }

            public override int GetTotalEntityBodyLength()
            {
                return 0;
            }
        }

        [Fact]
        public void BodyOfUnknownLengthIsStillParsed()
        {
            using (UploadFiles files = Program.Parse(new UnknownLengthRequest(Bytes(FieldPart("a", "b") + "--" + Boundary + "--\r\n")), Boundary))
            {
                Assert.Equal("b", files.Cast<FileItem>().Single().Value);
                // With a reported total length of 0 progress stays at 0 percent, yet the part is
                // still parsed.
                Assert.Equal(0, files.CompletePercent);
            }
        }

        [Fact]
        public void StreamCopyStopsAtTheEndOfTheBody()
        {
            byte[] body = Bytes("no parts, read as a plain stream");
            // Read as a plain Stream with a 1 KiB buffer, the 4 preloaded bytes and the rest must
            // come back in order, stopping at the body's end since no boundary occurs.
            MultipartStream stream = new MultipartStream(new HttpWorkderFileUpload(new BodyWorkerRequest(body, 4), Encoding.UTF8), Boundary, 1024);
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            Assert.Equal(body, copy.ToArray());
        }

        [Fact]
        public void BodyWithoutBoundaryHasNoParts()
        {
            using (UploadFiles files = Parse(Bytes("no parts here, just text\r\n")))
            {
                // A body with no delimiter gives an empty collection rather than an error.
                Assert.Empty(files);
            }
        }

        [Fact]
        public void BodyCutInsideAPartThrows()
        {
            // A part never closed by a delimiter fails with InvalidOperationException instead of
            // returning a partial result.
            Assert.Throws<InvalidOperationException>(() => Parse(Bytes(FieldPart("a", "never closed"))));
        }

        [Fact]
        public void ContentStringListsFieldsAndFileHeaders()
        {
            using (UploadFiles files = new UploadFiles())
            {
                files.Add(new FileItem("title", true, "", "") { Value = "v" });
                files.Add(new FileItem("f", false, "a.txt", "text/plain"));
                // The expected text writes the file header with Content-Type
                // application/octet-stream, here in place of the item's text/plain, and an empty
                // file body before the closing delimiter.
                Assert.Equal("--b\r\nContent-Disposition: form-data; name=\"title\"\r\n\r\nv\r\n--b\r\n"
                    + "Content-Disposition: form-data; name=\"f\"; filename=\"a.txt\"\r\nContent-Type: application/octet-stream\r\n\r\n"
                    + "\r\n--b--\r\n", files.ToContentString("b"));
            }
        }
    }
}
