namespace DiskFileUpload
{
    /// <summary>
    /// 上传请求的body，MultipartStream 通过它读取数据
    /// </summary>
    public interface IFileUpload
    {
        /// <summary>
        /// 整个请求的长度
        /// </summary>
        long Length { get; }
        /// <summary>
        /// 预加载的body的长度
        /// </summary>
        int PreloadLength { get; }
        int GetPreloadedBody(byte[] buffer, int offset);
        int Read(byte[] buffer, int offset, int count);
        /// <summary>
        /// 解析文件二进制流的字符集编码
        /// </summary>
        System.Text.Encoding Encoding { get; }
    }
}
