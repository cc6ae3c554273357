/*
 * Holds one part of a multipart upload. A form field keeps its text in Value. A file part gets a
 * FileStream over a new temp file, opened in the constructor, which the parser writes into. Finish
 * closes that stream, after which Length and SaveAs work on the temp file by path. Dispose
 * releases the stream and deletes the temp file, so any SaveAs has to come before it.
 * ToContentString writes the part's headers back out as multipart text ending in the given
 * boundary.
 */
using System;
using System.Text;
using System.IO;

namespace DiskFileUpload
{
    /// <summary>
    /// 对上传的文件进行处理
    /// </summary>
    public class FileItem:IDisposable
    {
        /// <summary>
        /// 对上传的文件的流
        /// </summary>
        private Stream stream;
        private string contentType;
        private string name;
        private string value;
        private bool isFormField;
        private string clientFullPath;
        /// <summary>
        /// Set only for file parts; stays null for form fields.
        /// </summary>
        private string tempFullPath;
        /// <summary>
        /// 对上传的文件的流
        /// </summary>
        public Stream Stream
        {
            get { return stream; }
            private set { stream = value; }
        }
        /// <summary>
        /// 文件类型
        /// </summary>
        public string ContentType
        {
            get { return contentType; }
            private set { contentType = value; }
        }
        /// <summary>
        /// 控件的名称
        /// </summary>
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }
        /// <summary>
        /// 表单域时候的值
        /// </summary>
        public String Value
        {
            get { return value; }
            // Public setter, unlike the others, so the parser can fill the value after reading the
            // part body.
            set { this.value = value; }
        }
        /// <summary>
        /// 指示是否是表单域
        /// </summary>
        public bool IsFormField
        {
            get { return isFormField; }
            private set { isFormField = value; }
        }
        /// <summary>
        /// 上传文件的完整远程路径
        /// </summary>
        public string ClientFullPath
        {
            get { return clientFullPath; }
            private set { clientFullPath = value; }
        }
        /// <summary>
        /// 临时文件路径
        /// </summary>
        public string TempFullPath
        {
            get { return tempFullPath; }
            private set { tempFullPath = value; }
        }

        public FileItem(string name, bool isForm, string path, string contentType)
        {
            this.Name = name;
            this.IsFormField = isForm;
            this.ClientFullPath = path;
            this.ContentType = contentType;
            // Form fields get no temp file, so Stream and TempFullPath remain null for them.
            if (!this.IsFormField)
            {
                // GetTempFileName creates a zero-byte file with a unique name, and FileMode.Create
                // then opens it for writing.
                this.TempFullPath = System.IO.Path.GetTempFileName();
                this.Stream = new FileStream(this.TempFullPath, FileMode.Create);
            }
        }
        /// <summary>
        /// 远程文件名
        /// </summary>
        public string FileName
        {
            // Strips any directory part the client sent, e.g. "C:\docs\a.txt" gives "a.txt".
            get { return System.IO.Path.GetFileName(this.ClientFullPath); }
        }
        /// <summary>
        /// 上传的文件的长度
        /// </summary>
        public long Length
        {
            get
            {
                // Size is read from disk, so it counts only bytes already flushed to the temp
                // file; Finish closes and flushes the stream.
                FileInfo info = new FileInfo(this.TempFullPath);
                return info.Length;
            }
        }
        /// <summary>
        /// 保存文件到指定文件
        /// </summary>
        /// <param name="path">保存文件的路径</param>
        public void SaveAs(string path)
        {
            // File.Copy without the overwrite flag throws if the target already exists; the temp
            // file is kept until Delete or Dispose.
            File.Copy(this.TempFullPath, path);
        }
        /// <summary>
        /// 删除临时文件
        /// </summary>
        public void Delete()
        {
            // File.Exists returns false for a null path, so form fields skip the delete.
            if (File.Exists(this.TempFullPath))
            {
                File.Delete(this.TempFullPath);
            }
        }
        /// <summary>
        /// 得到文件内容的信息的字符串如：
        /// Content-Disposition:form-data;name="image";filename="newpalingBackup_col1_row2.rar"
        /// Content-Type:application/x-rar-compressed
        ///
        /// 888888FFGGGGGPPPPEEE0eewwwww
        /// ------------------2e70fb1607f0
        /// </summary>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public string ToContentString(string boundary)
        {
            StringBuilder temp = new StringBuilder();
            // Each part starts with CRLF, written right after the boundary text that precedes it.
            temp.AppendFormat("\r\nContent-Disposition: form-data; name=\"{0}\"", this.Name);
            if (this.IsFormField)
            {
                // The blank line separates the header from the field value.
                temp.Append("\r\n\r\n");
                temp.AppendFormat("{0}", this.Value);
            }
            else
            {
                // The full client path is written, and the part's content type is replaced by
                // application/octet-stream; file bytes are not included, only the headers and a
                // blank line.
                temp.AppendFormat("; filename=\"{0}\"\r\n", this.ClientFullPath);
                temp.Append("Content-Type: application/octet-stream\r\n");
                temp.Append("\r\n");
            }
            // The boundary closes each part; UploadFiles passes it already prefixed with "\r\n--".
            temp.Append(boundary);
            return temp.ToString();
        }
        /// <summary>
        /// 完成流的写入
        /// </summary>
        public void Finish()
        {
            // Closing flushes buffered bytes to the temp file, which Length and SaveAs then read
            // by path.
            if (this.Stream != null) this.Stream.Close();
        }

        #region IDisposable 成员

        public void Dispose()
        {
            if (this.Stream != null)
            {
                this.Stream.Dispose();
            }
            // Runs after the stream is released, so the temp file is no longer held open when it
            // is deleted.
            this.Delete();
        }

        #endregion
    }
}
