/*
 * Static helpers for two jobs: HTTP through WebClient, posting a file and testing whether a URL
 * can be read, and appending text to files on disk. writeToTXT and writeToTXT2M share the log file
 * bramelia.txt in the application's base directory; the first can clear it before writing, the
 * second deletes it once it passes a size limit. Several methods swallow errors and report them
 * only through their return value, or not at all.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Bramelia.Utils
{
    public class FileOperts
    {

        /// <summary>
        /// POSTs the file at filePath to uriAddress using the current user's default credentials
        /// and returns the response body decoded as UTF-8; an empty string means either a failure
        /// or an empty response.
        /// </summary>
        public static string UploadFile(string uriAddress, string filePath)
        {
            WebClient wc = new WebClient();
            wc.Credentials = System.Net.CredentialCache.DefaultCredentials;

            try
            {
                //这里将指定的文件上传到指定地址，返回服务器响应
                byte[] responseArray = wc.UploadFile(uriAddress, "POST", filePath);
                string txtResult = Encoding.UTF8.GetString(responseArray);
                //代表UploadFile()上传成功结束  
                return txtResult;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool UriExists(string url)
        {
            try
            {

                // Opening the response stream and closing it at once is enough to test whether the
                // URL can be read; only WebException becomes false, and other exception types
                // reach the caller.
                WebClient wc = new WebClient();
                wc.OpenRead(url).Close();
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        public static void writeToTXT(string txt, bool empty)
        {
            string path = System.AppDomain.CurrentDomain.BaseDirectory + "bramelia.txt";
            // With empty set to true the file is cleared first (WriteAllText also creates it), so
            // the text written below becomes its only content.
            if (empty)
            {
                System.IO.File.WriteAllText(path, string.Empty);
            }
            if (!File.Exists(path))
            {
                FileStream fs = File.Create(path);
                fs.Close();
                fs.Dispose();
            }
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                // Write adds no line break, so successive calls run together on one line unless
                // txt carries its own.
                sw.Write(txt);
            }
        }

        /// <summary>
        /// Same steps as writeToTXT, but for a path the caller chooses.
        /// </summary>
        public static void writefile(string txt,string path, bool empty)
        {
            if (empty)
            {
                System.IO.File.WriteAllText(path, string.Empty);
            }
            if (!File.Exists(path))
            {
                FileStream fs = File.Create(path);
                fs.Close();
                fs.Dispose();
            }
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.Write(txt);
            }
        }

        /// <summary>
        /// Always appends; the directory of path must already exist, or File.Create throws.
        /// </summary>
        public static void writefile(string txt, string path)
        {
            if (!File.Exists(path))
            {
                FileStream fs = File.Create(path);
                fs.Close();
                fs.Dispose();
            }
            using (StreamWriter sw = new StreamWriter(path, true))
            {
                sw.Write(txt);
            }
        }



        /// <summary>  追加写入程序目录下的文件，超过2M则删除
        ///  
        /// </summary>
        public  static void writeToTXT2M(string txt)
        {
            try
            {
                string path = System.AppDomain.CurrentDomain.BaseDirectory + "bramelia.txt";
                if (!File.Exists(path))
                {
                    FileStream fs = File.Create(path);
                    fs.Close();
                    fs.Dispose();
                }
                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    sw.WriteLine(txt);
                }
                Int64 fileLength = 0;
                using (FileStream fsread = System.IO.File.OpenRead(path))
                {
                    fileLength = fsread.Length;
                }
                // 2097152 is 2 × 1024 × 1024 bytes. The check runs after writing, so the line just
                // added is deleted with the rest: a file at 2,097,100 bytes plus a 100-byte line
                // reaches 2,097,200 and is removed, and the next call starts a new file.
                if (fileLength > 2097152)
                {
                    File.Delete(path);
                }

            }
            catch
            {
            }
        }



        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path"></param>
        public static void delFile(string path){
            // A missing file does nothing, and errors such as a locked file are ignored.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {

            }
        }




    }
}
