/*
 * Lists, downloads and deletes files in one FTP folder whose URI and credentials are fixed at
 * construction. Every operation builds a fresh request through Request, so calls need no
 * particular order and share no state beyond those two readonly fields. GetFileList reports
 * failure through null and msg, while Download and Delete let request errors propagate to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace JobCreateFee
{
    /// <summary>
    /// The FTP folder ftp://FtpAddr/FtpPath: lists, downloads and deletes its files.
    /// </summary>
    public class FtpWeb
    {
        private readonly string ftpUri;
        private readonly NetworkCredential credential;

        public FtpWeb(string ftpServerIP, string ftpRemotePath, string ftpUserID, string ftpPassword)
        {
            ftpUri = "ftp://" + ftpServerIP + "/" + (string.IsNullOrEmpty(ftpRemotePath) ? "" : ftpRemotePath.Trim('/') + "/");
            credential = new NetworkCredential(ftpUserID, ftpPassword);
        }

        private FtpWebRequest Request(string fileName, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpUri + fileName));
            request.Credentials = credential;
            request.Method = method;
            request.UseBinary = true;
            // Binary mode copies bytes unchanged, and with keep-alive off each request opens and
            // closes its own control connection.
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// The names of the folder's files that contain mask (all of them when it is empty); null
        /// when listing fails, with the error text in msg.
        /// </summary>
        public string[] GetFileList(string mask, out string msg)
        {
            msg = "";
            try
            {
                List<string> files = new List<string>();
                using (WebResponse response = Request("", WebRequestMethods.Ftp.ListDirectory).GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // GetFileName keeps only the last path segment of each listing line, so a
                        // line such as in/a.txt becomes a.txt.
                        string name = Path.GetFileName(line.Trim());
                        // Contains is ordinal and case-sensitive: mask "fee" keeps fee1.txt but
                        // not FEE1.txt, and an empty or null mask keeps every nonblank name.
                        if (name.Length > 0 && name.Contains(mask ?? "")) files.Add(name);
                    }
                }
                return files.ToArray();
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return null;
            }
        }

        /// <summary>Downloads fileName into localDir under its own name.</summary>
        public void Download(string localDir, string fileName)
        {
            using (WebResponse response = Request(fileName, WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (FileStream output = new FileStream(Path.Combine(localDir, fileName), FileMode.Create))
            {
                stream.CopyTo(output);
            }
        }

        public void Delete(string fileName)
        {
            Request(fileName, WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
        }
    }
}
