/*
 * Parses a raw multipart/form-data body into fields and files; from the command line it prints
 * each part and saves the files into a folder. Parse hooks the upload's ReadComplete event to the
 * collection's progress handler before anything is read. It then drives MultipartStream in a fixed
 * order: skip the preamble, then for each part read the header, add the item, stream its body into
 * it, finish it, and read the next boundary until none is left.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using DiskFileUpload;

namespace UploadDemo
{
    public class Program
    {
        /// <summary>
        /// Splits the request body into its fields and files, the progress going to the collection.
        /// </summary>
        public static UploadFiles Parse(HttpWorkerRequest worker, string boundary)
        {
            HttpWorkderFileUpload upload = new HttpWorkderFileUpload(worker, Encoding.UTF8);
            UploadFiles files = new UploadFiles();
            upload.ReadComplete += new HttpWorkerFileUploadHandler(files.CompletePercentHander);
            MultipartStream stream = new MultipartStream(upload, boundary, 64 * 1024);
            // False when the body holds no opening delimiter, so the loop never runs and the
            // collection stays empty.
            bool nextChunk = stream.SkipPreamble();
            while (nextChunk)
            {
                FileItem item = stream.ReadHeader();
                files.Add(item);
                stream.ReadBodyData(item);
                item.Finish();
                nextChunk = stream.ReadBoundary();
            }
            return files;
        }

        static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: UploadDemo.exe <body file> <boundary> <folder>");
                return;
            }
            // With 512 preloaded, the first 512 bytes reach the parser through
            // GetPreloadedEntityBody and the rest through ReadEntityBody, as a server hands a body
            // over.
            BodyWorkerRequest worker = new BodyWorkerRequest(File.ReadAllBytes(args[0]), 512);
            Directory.CreateDirectory(args[2]);
            // Disposing the collection removes the items' temporary files, as UploadTests checks,
            // so every item is printed and saved inside this block.
            using (UploadFiles files = Parse(worker, args[1]))
            {
                foreach (FileItem item in files)
                {
                    if (item.IsFormField)
                    {
                        Console.WriteLine("Field {0} = {1}", item.Name, item.Value);
                    }
                    else
                    {
                        Console.WriteLine("File {0}: {1}, {2} bytes, {3}", item.Name, item.FileName, item.Length, item.ContentType);
                        item.SaveAs(Path.Combine(args[2], item.FileName));
                    }
                }
                Console.WriteLine("CompletePercent: {0}", files.CompletePercent);
                Console.Write(files.ToContentString(args[1]));
            }
        }
    }
}
