using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace DiskFileUpload
{
    /// <summary>
    /// 上传的文件集合
    /// </summary>
    public class UploadFiles : CollectionBase,IDisposable
    {
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private string applicationKey;
        /// <summary>
        /// 禁用超成员，需要复位的标识
        /// </summary>
         public static readonly String DiskFileUpload_GUID = "DiskFileUpload_GUID";

         /// <summary>
         /// 上传完成的百分比
         /// </summary>
         private int completePercent = 0;
         /// <summary>
         /// 应用程序状态中的键
         /// </summary>
         public string ApplicationKey
         {
             get { return this.applicationKey; }
             set { this.applicationKey = value; }
         }
        /// <summary>
        /// 上传完成的百分比
        /// </summary>
        public int CompletePercent
        {
            get { return completePercent; }
        }

         /// <summary>
        /// 通过引发的事件接收动态上传的完成百分比
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CompletePercentHander(object sender, HttpWorkerFileUploadEventArgs e)
        {
            // Position * 100 is computed in long before the cast, so large uploads do not
            // overflow; e.g. 524288 * 100 / 1048576 = 50. This matches the ReadComplete handler
            // signature so it can subscribe to that event. A length of 0 (not known) gives 0.
            this.completePercent = e.Length == 0 ? 0 : (int)(e.Position * 100 / e.Length);
            logger.Trace("Percent: {0}", completePercent);
        }


        /// <summary>
        /// 将对象添加到 CollectionBase 末尾处。 
        /// </summary>
        /// <param name="item">要添加的 FileItem 对象。   </param>
        /// <returns> </returns>
        public int Add(FileItem item)
        {
            return this.List.Add(item);
        }
        /// <summary>
        /// 将一个对象插入 CollectionBase 中指定的索引处。 
        /// </summary>
        /// <param name="index">应插入 value 的索引位置。   </param>
        /// <param name="value">要插入的 FileItem 对象。    </param>
        public void Insert(int index, FileItem value)
        {
            this.List.Insert( index, value);
        }

        /// <summary>Removes the first occurrence of a specific object from the CollectionBase.</summary>
        /// <param name="value">The FileItem to remove from the CollectionBase. The value can be null. </param>
        public void Remove(FileItem value)
        {
            this.List.Remove( value);
        }

        /// <summary>
        /// 索引
        /// </summary>
        /// <param name="index">要获取或设置的元素从零开始的索引。 </param>
        /// <returns></returns>
        public FileItem this[int index]
        {
            get {return (FileItem) this.List[index];}
            set {this.List[index]= value;}
        }
        /// <summary>
        /// 得到文件内容的信息的字符串如：
        /// Content-Disposition:form-data;name="image";filename="newpalingBackup_col1_row2.rar"
        /// Content-Type:application/x-rar-compressed
        /// 888888FFGGGGGPPPPEEE0eewwwww
        /// ------------------2e70fb1607f0
        /// 888888FFGGGGGPPPPEEE0eewwwww
        /// ------------------2e70fb1607f0--
        /// </summary>
        /// <returns>返回所有上传文件的信息的字符串</returns>
        public string ToContentString(string boundary)
        {
            // The boundary gets a CRLF and "--" in front, the same form that closes each part.
            // Substring(2) drops the CRLF for the first line, since the body starts directly with
            // "--boundary"; e.g. "abc" becomes "\r\n--abc" and the output starts "--abc".
            boundary = "\r\n" + "--" + boundary;
            StringBuilder temp = new StringBuilder();
            temp.Append(boundary.Substring(2));
            foreach(FileItem item in this.List)
            {
                // Each item writes its headers and value and then the prefixed boundary, so the
                // parts chain one after another.
                temp.Append(item.ToContentString(boundary));   
            }
            // A "--" after the last boundary marks the closing delimiter.
            temp.Append("--\r\n");
            return temp.ToString();
        }
        #region IDisposable 成员

        public void Dispose()
        {
            // Disposing an item closes its stream and deletes its temporary file.
            foreach (FileItem file in this)
            {
                file.Dispose();
            }
            //卸载超成员
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            // HttpContext.Current is null outside a request thread; in that case the
            // application-state key is left in place.
            if (context != null)
                {
                    System.Web.HttpApplicationState app = context.Application;
                    app.Remove(UploadFiles.DiskFileUpload_GUID);
                }
        }

        #endregion
    }
}
