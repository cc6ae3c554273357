using System;
using System.IO;
using System.Web.Hosting;

namespace UploadDemo
{
    /// <summary>
    /// Stands in for the web server's request: serves a raw request body the way ASP.NET hands it
    /// over, a first chunk preloaded and the rest through ReadEntityBody.
    /// </summary>
    public class BodyWorkerRequest : SimpleWorkerRequest
    {
        private byte[] body;
        private int preload;
        private int position;

        public BodyWorkerRequest(byte[] body, int preload)
            : base("/", AppDomain.CurrentDomain.BaseDirectory, "upload.aspx", "", TextWriter.Null)
        {
            this.body = body;
            this.preload = Math.Min(preload, body.Length);
            this.position = this.preload;
        }

        public override int GetTotalEntityBodyLength()
        {
            return body.Length;
        }

        public override int GetPreloadedEntityBodyLength()
        {
            return preload;
        }

        public override int GetPreloadedEntityBody(byte[] buffer, int offset)
        {
            Buffer.BlockCopy(body, 0, buffer, offset, preload);
            return preload;
        }

        public override int ReadEntityBody(byte[] buffer, int offset, int size)
        {
            int read = Math.Min(size, body.Length - position);
            Buffer.BlockCopy(body, position, buffer, offset, read);
            position += read;
            return read;
        }
    }
}
