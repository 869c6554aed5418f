using System.IO;
using System.Net;
using System.Text;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Uploads and reads files on an FTP server; the path is relative to the server's root.
    /// </summary>
    public static class FtpHelper
    {
        public static void Upload(string server, string id, string pwd, string path, byte[] bytes)
        {
            var request = Create(server, id, pwd, path, WebRequestMethods.Ftp.UploadFile);
            request.ContentLength = bytes.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            using (request.GetResponse())
            {
            }
        }

        /// <summary>
        /// Reads a text file, decoded with the system's default encoding as the files are written.
        /// </summary>
        public static string GetFileStr(string server, string id, string pwd, string path)
        {
            var request = Create(server, id, pwd, path, WebRequestMethods.Ftp.DownloadFile);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
            {
                return reader.ReadToEnd();
            }
        }

        private static FtpWebRequest Create(string server, string id, string pwd, string path, string method)
        {
            var uri = (server.StartsWith("ftp://") ? server : "ftp://" + server).TrimEnd('/') + "/" + path.TrimStart('/');
            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(id, pwd);
            request.UseBinary = true;
            return request;
        }
    }
}
