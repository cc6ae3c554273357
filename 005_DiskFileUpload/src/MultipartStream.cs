/*
 * Parses a multipart/form-data request body, read through IFileUpload into one fixed buffer, and
 * exposes the raw body as a read-only, forward-only Stream. The constructor seeds the buffer with
 * the preloaded body bytes. MakeAvailable later moves the unread bytes to the front and refills
 * the rest from the worker. Boundaries are located with a KMP search over the unread window. The
 * methods fit this order: SkipPreamble, then for each part ReadHeader for a FileItem, ReadBodyData
 * to fill it, and ReadBoundary to learn whether another part follows.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

namespace DiskFileUpload
{
    /// <summary>
    /// 解析上传的二进制流文件
    /// </summary>
    public class MultipartStream : System.IO.Stream
    {
        //头部的最大长度
        private static int HEADER_PART_SIZE_MAX = 4096;
        
        /// <summary>
        /// CRLF CRLF marks the end of a part's header block.
        /// </summary>
        private static byte[] HEADER_SEPARATOR = new byte[] { 0x0D, 0x0A, 0x0D, 0x0A };
        //匹配控件名的正则
        private static readonly Regex nameRegex = new Regex("name=\"(.+?)\"");
        //匹配文件名的正则
        private static readonly Regex filenameRegex = new Regex("filename=\"(.+)\"");
        //匹配文件类型的正则
        private static readonly Regex contentTypeRegex = new Regex("Content-Type: *([^\r\n]+)");



        /// <summary>
        /// Holds "\r\n--" plus the boundary string, e.g. "xyz" becomes the 7 bytes "\r\n--xyz".
        /// </summary>
        private byte[] boundary;
        /// <summary>
        /// Kept apart from boundary.Length because SkipPreamble shortens the match by 2 for the
        /// first delimiter.
        /// </summary>
        private int boundaryLength;
        /// <summary>
        /// KMP prefix table for boundary, built once in the constructor.
        /// </summary>
        private int[] next;

        /// <summary>
        /// body的长度
        /// </summary>
        private long length;
        /// <summary>
        /// 缓冲区
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// 缓冲区开始位置
        /// </summary>
        private int startIndex;
        /// <summary>
        /// 缓冲区长度
        /// </summary>
        private int bufferLength;
        /// <summary>
        /// 缓冲区数据记录的开始位置
        /// </summary>
        int bufferStart;
        /// <summary>
        /// 缓冲区数据记录的结束位置
        /// </summary>
        int bufferEnd;
        /// <summary>
        /// Source of body bytes once the preloaded part is used up.
        /// </summary>
        IFileUpload worker;

        /// <summary>
        /// 整个request的body的长度
        /// </summary>
        public override long Length
        {
            get { return this.length; }
        }
        /// <summary>
        /// 当前读取的位置
        /// </summary>
        public override long Position
        {
            // Bytes already shifted out of the buffer (startIndex) plus the index in the buffer
            // give the absolute offset in the body.
            get { return startIndex + bufferStart; }
            set { throw new Exception("不允许设置当前位置"); }
        }
        
        
        /// <summary>
        /// KMP算法的前缀函数
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private int[] BuildKMP(byte[] pattern)
        {
            // next[i] is the length of the longest proper prefix of pattern[0..i] that is also its
            // suffix, e.g. "abab" gives [0,0,1,2].
            int[] next = new int[pattern.Length];
            next[0] = 0;
            for (int i = 1, k = 0; i < pattern.Length; i++)
            {
                // On a mismatch, fall back to the next shorter border until one extends or k
                // reaches 0.
                while (k > 0 && pattern[k] != pattern[i])
                    k = next[k - 1];
                if (pattern[k] == pattern[i])
                    k++;
                next[i] = k;
            }
            return next;
        }
        /// <summary>
        /// 文件的encoding
        /// </summary>
        private System.Text.Encoding bodyEncoding = System.Text.Encoding.UTF8;

        /// <summary>
        ///  MultipartStream对象的构造函数
        /// </summary>
        /// <param name="worker">当前的请求</param>
        /// <param name="boundaryString">数据段和数据段的分隔符</param>
        /// <param name="bufferSize">预读取的字节数</param>
        public MultipartStream(IFileUpload worker, string boundaryString, int bufferSize)
        {
            // The leading CRLF belongs to the delimiter, so part content stops before the line
            // break that precedes "--boundary".
            boundaryString = "\r\n" + "--" + boundaryString;
            this.boundary = Encoding.ASCII.GetBytes(boundaryString);
            this.boundaryLength = this.boundary.Length;
            this.next = this.BuildKMP(this.boundary);

            this.worker = worker;
            this.length = worker.Length;
            this.startIndex = 0;
            // The buffer must hold the whole preloaded body, which is copied in at once, and is
            // never smaller than 64 KiB.
            this.bufferLength = Math.Max(this.worker.PreloadLength, 64 * 1024);
            this.buffer = new byte[this.bufferLength];
            this.bufferStart = 0;
            // bufferEnd is the number of preloaded bytes; if it is 0, the first read triggers a
            // refill.
            this.bufferEnd = this.worker.GetPreloadedBody(buffer, 0);
        }

        #region Stream

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void Flush()
        {
            throw new NotImplementedException();
        }

        public override int ReadByte()
        {
            // Stops at the total body length, when it is known (not 0), even if the buffer holds
            // more bytes.
            if (this.length > 0 && this.startIndex + this.bufferStart >= this.length)
                return -1;
            // Refill only when the unread window is empty.
            if (this.bufferStart >= this.bufferEnd)
            {
                int available = MakeAvailable();
                if (available == 0)
                {
                    // End of stream
                    return -1;
                }
            }
            int b = this.buffer[this.bufferStart];
            this.bufferStart++;
            return b;
        }

        /// <summary>
        /// Copies only what is already buffered, so it can return fewer than count bytes; it
        /// refills only when the window is empty and does not stop at boundaries.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0) return 0;
            int available = this.Available();
            if (available == 0)
            {
                available = MakeAvailable();
                if (available == 0)
                {
                    // End of stream
                    return 0;
                }
            }
            available = Math.Min(count, available);
            Buffer.BlockCopy(this.buffer, this.bufferStart, buffer, offset, available);
            this.bufferStart += available;
            return available;
        }

        #endregion
        /// <summary>
        /// //缓冲区有多少个字符可读
        /// </summary>
        /// <returns>返回可读的字符个数</returns>
        private int Available()
        {
            // Size of the unread window between bufferStart and bufferEnd.
            return this.bufferEnd - this.bufferStart;
        }


        /// <summary>
        /// 通过KMP算法查找boundary在缓冲区的那个位置
        /// </summary>
        /// <returns>返回在缓冲区中的索引</returns>
        private int FindSeparator()
        {
            // k is how many boundary bytes are matched so far. The search returns the index where
            // the first full match starts, e.g. window "ab\r\n--xyz" with a 7-byte boundary
            // completes at i=8 and returns 8-7+1=2 (relative to bufferStart 0). A match cut off at
            // the window end gives -1.
            int k = 0;
            for (int i = this.bufferStart; i < this.bufferEnd; i++)
            {
                while (k > 0 && buffer[i] != boundary[k])
                    k = next[k - 1];
                if (buffer[i] == boundary[k])
                    k++;
                if (k == boundaryLength)
                    return i - boundaryLength + 1;
            }
            return -1;
        }
        /// <summary>
        /// 把缓冲区从没有读过数据的开始位置向前移动，然后留出来的缓冲空间进行补充文件流数据
        /// </summary>
        /// <returns></returns>
        private int MakeAvailable()
        {
            // Compacts: the unread bytes move to index 0, and startIndex grows by the consumed
            // count so that Position stays absolute.
            if (this.bufferStart > 0)
            {
                int copySize = bufferEnd - bufferStart;     //还没有读过的数据的长度
                Array.Copy(this.buffer, this.bufferStart, this.buffer, 0, copySize);    //copy没有读过的数据到缓冲区的开始
                this.startIndex += this.bufferStart;
                this.bufferStart = 0;
                this.bufferEnd = copySize;
            }
            // With no free space after compaction nothing is read and 0 is returned, which callers
            // treat as end of stream.
            if (this.bufferEnd >= this.bufferLength) return 0;
            do
            {
                // 向缓冲区补充数据
                int read = this.worker.Read(this.buffer, this.bufferEnd, this.bufferLength - this.bufferEnd);
                if (read == 0)
                {
                    // End of stream
                    return 0;
                }
                this.bufferEnd += read;
                int available = Available();
                if (available > 0)
                {
                    // Returns the whole unread count, not just the bytes added by this read.
                    return available;
                }
            } while (true);
        }
       
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 读取boundary分界符
        /// </summary>
        /// <returns></returns>
        public bool ReadBoundary()
        {
            // Expects bufferStart at the start of a delimiter, as ReadBodyData leaves it. It skips
            // the delimiter bytes without checking them, then reads two bytes: "--" marks the
            // closing delimiter (false), CRLF means another part follows (true).
            byte a, b;
            bool nextChunk = false;
            // One refill attempt so that the whole delimiter is in the window before it is
            // skipped.
            if (this.bufferEnd - this.bufferStart < this.boundaryLength) MakeAvailable();
            if (this.bufferEnd - this.bufferStart < this.boundaryLength)
            {
                throw new InvalidOperationException("Stream ended unexpectedly ");
            }
            this.bufferStart += this.boundaryLength;
            try
            {
                // At end of stream ReadByte gives -1, which casts to 0xFF, matches neither pair
                // and ends in the unexpected-characters exception.
                a = (byte)ReadByte();
                b = (byte)ReadByte();
                if (a == 0x2D && b == 0x2D)  //特殊情况 ‘--’
                {
                    nextChunk = false;
                }
                else if (a == 0x0D && b == 0x0A)    //‘\r\n’
                {
                    nextChunk = true;
                }
                else
                {
                    throw new InvalidOperationException(" Unexpected characters follow a boundary ");
                }
            }
            catch (IOException)
            {
                throw new InvalidOperationException("Stream ended unexpectedly ");
            }
            return nextChunk;
        }
        /// <summary>
        /// 最外层的嵌套
        /// </summary>
        /// <returns></returns>
        public bool SkipPreamble()
        {
            // The first delimiter at the start of the body has no leading CRLF, so the pattern
            // shifts left two bytes and its match length drops by 2, e.g. "\r\n--xyz" becomes
            // "--xyz" of length 5.
            Buffer.BlockCopy(this.boundary, 2, this.boundary, 0, this.boundary.Length - 2);
            boundaryLength -= 2;

            try
            {
                // Bytes before the first delimiter (the preamble) are thrown away.
                this.discardBodyData();
                return this.ReadBoundary();
            }
            catch (Exception)
            {
                // Any failure, including a body with no delimiter, is reported as false.
                return false;
            }
            finally
            {
                // Shifts the pattern back and rewrites the CRLF, so later parts match the full
                // "\r\n--" form.
                Buffer.BlockCopy(this.boundary, 0, this.boundary, 2, this.boundary.Length - 2);
                boundaryLength = boundary.Length;
                boundary[0] = 0x0D;
                boundary[1] = 0x0A;
            }

        }
        private void discardBodyData()
        {
            // Stream.Null drops all writes, so this only advances past the data.
            this.ReadBodyData(Stream.Null);
        }
        /// <summary>
        /// 读取表单的每个数据内容的前部分
        /// </summary>
        /// <returns></returns>
        public FileItem ReadHeader()
        {
            // Header text is parsed with regexes; only the first name="..." is taken as the
            // control name.
            string s = this.ReadHeaderString();
            Match match = nameRegex.Match(s);
            string tempName = match.Groups[1].Value;
            match = filenameRegex.Match(s);
            bool tempIsForm = true;
            string tempPath = string.Empty;
            string tempContentType = string.Empty;
            // The presence of filename="..." alone decides whether this is a file part; form
            // fields get an empty path and content type.
            if (match.Success)
            {
                tempIsForm = false;
                tempPath = match.Groups[1].Value;
                match = contentTypeRegex.Match(s);
                tempContentType = match.Groups[1].Value;
            }
            // For a file part, this opens its temp file right away.
            FileItem file = new FileItem(tempName, tempIsForm, tempPath, tempContentType);
            return file;
        }

        /// <summary>
        /// 读取文件的头部“\r\n\r\n”之前的数据
        /// </summary>
        /// <returns></returns>
        public string ReadHeaderString()
        {
            // Reads one byte at a time; i counts the separator bytes matched in a row and drops to
            // 0 on a mismatch.
            int i = 0;
            byte[] b = new byte[1];
            MemoryStream stream = new MemoryStream();
            int size = HEADER_PART_SIZE_MAX;
            int numBytesRead = 0;
            while (i < HEADER_SEPARATOR.Length)
            {
                int value;
                try
                {
                    value = this.ReadByte();
                }
                catch (IOException)
                {
                    throw new InvalidOperationException("Stream ended unexpectedly ");
                }
                if (value == -1)
                {
                    // A body that ends inside the header is an error rather than a short header.
                    throw new InvalidOperationException("Stream ended unexpectedly ");
                }
                b[0] = (byte)value;
                numBytesRead++;
                if (b[0] == HEADER_SEPARATOR[i])
                {
                    i++;
                }
                else
                {
                    i = 0;
                }
                // Only the first 4096 bytes are kept, but reading goes on until the separator; the
                // separator bytes themselves end up in the returned text.
                if (numBytesRead <= size)
                {
                   stream.WriteByte(b[0]);
                }
            }
            // Encoding.ASCII turns any non-ASCII header byte, such as in a file name, into '?'.
            return System.Text.Encoding.ASCII.GetString(stream.ToArray());
        }



        /// <summary>
        /// 把body部分数据读入item中
        /// </summary>
        /// <param name="item">要接收数据的</param>
        /// <returns></returns>
        public int ReadBodyData(FileItem item)
        {
            // r is a character count for form fields and a byte count for file parts.
            int r;
            if (item.IsFormField)
            {
                item.Value = this.ReadBodyText();
                r = item.Value.Length;
            }
            else
            {
                // The file stream is left open; FileItem.Finish closes it.
                r = this.ReadBodyData(item.Stream);
            }

            return r;
        }
        /// <summary>
        /// 返回表单域的值
        /// </summary>
        /// <returns></returns>
        public string ReadBodyText()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                this.ReadBodyData(stream);
                // Field values are decoded with the worker's encoding, not ASCII, so non-ASCII
                // text is kept.
                string result = worker.Encoding.GetString(stream.ToArray());
                return result;
            }
        }
        /// <summary>
        /// 把body部分数据读入output中
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public int ReadBodyData(Stream output)
        {
            // Copies body bytes up to the next delimiter and leaves bufferStart on that
            // delimiter's CRLF for ReadBoundary.
            bool done = false;
            int pad = 0;
            int pos;
            int bytesRead = 0;
            while (!done)
            {
                pos = this.FindSeparator();
                if (pos != -1)
                {
                    pad = pos - this.bufferStart;
                    output.Write(this.buffer, this.bufferStart, pad);
                    this.bufferStart += pad;
                    bytesRead += pad;
                    done = true;
                }
                else
                {
                    // With no match, the last boundaryLength bytes are held back, since they may
                    // be the start of a delimiter split across refills; e.g. a 65536-byte window
                    // and a 7-byte boundary writes 65529 bytes.
                    pad = Math.Max(0, (this.bufferEnd - this.bufferStart) - this.boundaryLength);
                    output.Write(this.buffer, this.bufferStart, pad);
                    this.bufferStart += pad;
                    bytesRead += pad;
                    // Refills after the window was consumed; 0 means the body ended without a
                    // closing delimiter.
                    if (this.MakeAvailable() == 0)
                    {
                        throw new InvalidOperationException("Stream ended unexpectedly ");
                    }
                }
            }
            output.Flush();
            return bytesRead;
        }

        /// <summary>
        /// 废弃的
        /// </summary>
        /// <returns></returns>
        public int DiscardBodyData()
        {
            // Reads nothing; the private discardBodyData does the actual skipping.
            return -1;
        }

    }
}
