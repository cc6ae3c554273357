using System.Text;

namespace DiskFileUpload
{
    /// <summary>
    /// 每次读取请求的body之后触发，参数是总长度和已读取的长度
    /// </summary>
    public delegate void HttpWorkerFileUploadHandler(object sender, HttpWorkerFileUploadEventArgs e);

    /// <summary>
    /// Wraps HttpWorkerRequest as IFileUpload, counts the body bytes received, and raises
    /// ReadComplete after every read.
    /// </summary>
    public class HttpWorkderFileUpload:IFileUpload
    {
        //nlog日志
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 方法接受当前Http请求的一个类
        /// </summary>
        private System.Web.HttpWorkerRequest worker;
        /// <summary>
        /// 请求的总长度
        /// </summary>
        private long length;
        private long position;
        private int preloadLength;
        /// <summary>
        /// 解析文件二进制流的字符集编码
        /// </summary>
        private System.Text.Encoding bodyEncoding;

        public HttpWorkderFileUpload(System.Web.HttpWorkerRequest worker, System.Text.Encoding encoding)
        {
            bodyEncoding = encoding;
            this.worker = worker;
            length = worker.GetTotalEntityBodyLength();
            preloadLength = worker.GetPreloadedEntityBodyLength();
            // Position starts at the preloaded length because those bytes are already in memory
            // and are taken through GetPreloadedBody, not through Read.
            position = preloadLength;
        }
        /// <summary>
        /// 整个请求的长度
        /// </summary>
        public long Length
        {
            get { return length; }
        }
        public int Read(byte[] buffer, int offset, int count)
        {
            int read = worker.ReadEntityBody(buffer, offset, count);
            // Position counts preloaded bytes plus every ReadEntityBody result; e.g. a preload of
            // 49152 and then a read of 65536 gives 114688.
            position += read;
            // The percent is worked out in long, multiplying before dividing; e.g. 114688 * 100 /
            // 1048576 = 10. A length of 0 (not known, as for a chunked body) gives 0.
            logger.Trace("Length: {0},  Position: {1}, Percent: {2}", length, position, (length == 0 ? 0 : position * 100 / length));
            HttpWorkerFileUploadEventArgs arg = new HttpWorkerFileUploadEventArgs();
            arg.Length = length;
            arg.Position = position;
            // Raised on every read, including a zero-byte read at the end of the body.
            OnReadComplete(arg); //发送事件
            return read;
        }
        /// <summary>
        /// 从 URL 可检索的存储器读取body的长度
        /// </summary>
        public int PreloadLength
        {
            get { return this.preloadLength; }
        }
        /// <summary>
        /// 获取客户发送的请求正文的当前可用部分
        /// </summary>
        /// <param name="buffer">检索数据的缓冲区</param>
        /// <param name="offset">检索数据的缓冲内的偏移量</param>
        /// <returns>此方法返回的预加载实体主体数据的字节数。</returns>
        public int GetPreloadedBody(byte[] buffer, int offset)
        {
            return this.worker.GetPreloadedEntityBody(buffer, offset);
        }
        /// <summary>
        ///  获取客户端向服务器发送的预加载主体。
        /// </summary>
        /// <returns>此方法返回的预加载实体主体数据的字节数。 </returns>
        public byte[] GetPreloadedBody()
        {
            return this.worker.GetPreloadedEntityBody();
        }
        /// <summary>
        /// 解析文件二进制流的字符集编码
        /// </summary>
        public System.Text.Encoding Encoding
        {
            get { return bodyEncoding; }
        }
        /// <summary>
        /// 文件已读取的长度
        /// </summary>
        public long Position
        {
            get { return position; }
        }
        public event HttpWorkerFileUploadHandler ReadComplete;
        protected void OnReadComplete(HttpWorkerFileUploadEventArgs e)
        {
            // With no subscribers the event is simply not raised.
            if (this.ReadComplete != null)
            {
                ReadComplete(this, e);
            }
        }
    }
}
