/*
 * Carries upload progress for the ReadComplete event: Length is the total body length and Position
 * the number of body bytes read so far.
 */
using System;

namespace DiskFileUpload
{
    public class HttpWorkerFileUploadEventArgs : EventArgs
    {
        private long length;
        private long position;

        public long Length
        {
            get { return length; }
            set { length = value; }
        }
        public long Position
        {
            get { return position; }
            set { position = value; }
        }
    }
}
