/*
 * Reads and writes a flat set of string and integer values as an XML file through XmlSerializer.
 * ModuleSettings is a plain holder: private fields behind get/set properties, each marked for
 * element serialization, with no checks or conversion of its own. ModuleConfig gets the file path
 * from the application's ConfigFile app setting. GetSettings deserializes that file and
 * SaveSettings overwrites it. A missing file yields an empty ModuleSettings rather than an error,
 * so callers must expect null strings and zero integers. Nothing is cached, so each call opens the
 * file anew.
 */
using System.IO;
using System.Xml.Serialization;
using System.Configuration;

namespace Bramelia.Config
{
    /// <summary>
    /// XmlSerializer creates instances through a public parameterless constructor, here the
    /// implicit one, before it sets the properties, so adding only constructors with parameters
    /// would break loading.
    /// </summary>
    public class ModuleSettings { 
        /// <summary>
        /// String backing fields start as null, and any element absent from the XML leaves its
        /// field null. Several values that look numeric stay strings here, so callers do their own
        /// parsing, as Alarm does with int.Parse on the alarm port.
        /// </summary>
        private string comp, werk, user, pwd,
          com1, com2, com3, com4, parity1,parity2,parity3,parity4,
         ip1,ip2,ip3,alarmIP,alarmPort,localIP,
            mysql,mssql,macid,weixin,title,titleVisible,vwidth,vheight,
            uploadUrl, cameraIP, cameraPort, pudLine, pudNo, pudSN, outPut, currentOutPut,pgCnt,
              aPI1,aPI2,
              usr1, usr2, usr3, usr4, usr5;
        /// <summary>
        /// Integer backing fields are 0 when the element is absent or no file exists, so 0 cannot
        /// tell an unset value from a real zero. An element with non-integer text makes the
        /// serializer throw while reading.
        /// </summary>
        private int baudRate1, baudRate2, baudRate3, baudRate4, dataBit1, dataBit2, dataBit3, dataBit4,
            stopBit1, stopBit2, stopBit3, stopBit4,socketPort,timerInterval1,timerInterval2;
                
       
        /// <summary>
        /// XmlElement with no arguments uses the property name as the element name. Renaming any
        /// property changes the XML it reads and writes, and files saved under the old name then
        /// load that value as its default.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public int TimerInterval1
        {
            get { return timerInterval1; }
            set { timerInterval1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int TimerInterval2
        {
            get { return timerInterval2; }
            set { timerInterval2 = value; }
        }
        


        /// <summary>
        /// SocketPort is an int, so the serializer rejects non-numeric text when reading. AlarmPort
        /// and CameraPort are strings and accept anything.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public int SocketPort
        {
            get { return socketPort; }
            set { socketPort = value; }
        }

        /// <summary>
        /// TitleVisible is stored as text rather than bool, so any value loads and its meaning is
        /// left to callers.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public string TitleVisible
        {
            get { return titleVisible; }
            set { titleVisible = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string API1
        {
            get { return aPI1; }
            set { aPI1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string API2
        {
            get { return aPI2; }
            set { aPI2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Comp
        {
            get { return comp; }
            set { comp = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Werk
        {
            get { return werk; }
            set { werk = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string PudLine
        {
            get { return pudLine; }
            set { pudLine = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string PgCnt
        {
            get { return pgCnt; }
            set { pgCnt = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string PudNo
        {
            get { return pudNo; }
            set { pudNo = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string PudSN
        {
            get { return pudSN; }
            set { pudSN = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string OutPut
        {
            get { return outPut; }
            set { outPut = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string CurrentOutPut
        {
            get { return currentOutPut; }
            set { currentOutPut = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string CameraIP
        {
            get { return cameraIP; }
            set { cameraIP = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string CameraPort
        {
            get { return cameraPort; }
            set { cameraPort = value; }
        }


        [System.Xml.Serialization.XmlElement()]

        public string User
        {
            get { return user; }
            set { user = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Pwd
        {
            get { return pwd; }
            set { pwd = value; }
        }

        /// <summary>
        /// Com1 to Com4 line up by number with the BaudRate, DataBit, StopBit and Parity properties
        /// below. The class links them only through their names, so another numbered set needs a
        /// field and a property in each of the five groups.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public string Com1
        {
            get { return com1; }
            set { com1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Com2
        {
            get { return com2; }
            set { com2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Com3
        {
            get { return com3; }
            set { com3 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Com4
        {
            get { return com4; }
            set { com4 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int BaudRate1
        {
            get { return baudRate1; }
            set { baudRate1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int BaudRate2
        {
            get { return baudRate2; }
            set { baudRate2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int BaudRate3
        {
            get { return baudRate3; }
            set { baudRate3 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int BaudRate4
        {
            get { return baudRate4; }
            set { baudRate4 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int DataBit1
        {
            get { return dataBit1; }
            set { dataBit1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int DataBit2
        {
            get { return dataBit2; }
            set { dataBit2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int DataBit3
        {
            get { return dataBit3; }
            set { dataBit3 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int DataBit4
        {
            get { return dataBit4; }
            set { dataBit4 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int StopBit1
        {
            get { return stopBit1; }
            set { stopBit1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int StopBit2
        {
            get { return stopBit2; }
            set { stopBit2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int StopBit3
        {
            get { return stopBit3; }
            set { stopBit3 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public int StopBit4
        {
            get { return stopBit4; }
            set { stopBit4 = value; }
        }

        /// <summary>
        /// Parity values are strings, unlike the integer baud, data and stop values, so the
        /// serializer loads them without any format check.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public string Parity1
        {
            get { return parity1; }
            set { parity1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Parity2
        {
            get { return parity2; }
            set { parity2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Parity3
        {
            get { return parity3; }
            set { parity3 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Parity4
        {
            get { return parity4; }
            set { parity4 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string IP1
        {
            get { return ip1; }
            set { ip1 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string IP2
        {
            get { return ip2; }
            set { ip2 = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string IP3
        {
            get { return ip3; }
            set { ip3 = value; }
        }

        /// <summary>
        /// Alarm copies AlarmIP, AlarmPort and LocalIP into static fields once. The two addresses
        /// must parse with IPAddress.Parse, and AlarmPort must parse with int.Parse after trimming,
        /// or Alarm's sends fail inside its try blocks and nothing is sent.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public string AlarmIP
        {
            get { return alarmIP; }
            set { alarmIP = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string AlarmPort
        {
            get { return alarmPort; }
            set { alarmPort = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string LocalIP
        {
            get { return localIP; }
            set { localIP = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Mysql
        {
            get { return mysql; }
            set { mysql = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Mssql
        {
            get { return mssql; }
            set { mssql = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Macid
        {
            get { return macid; }
            set { macid = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Weixin
        {
            get { return weixin; }
            set { weixin = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Vwidth
        {
            get { return vwidth; }
            set { vwidth = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string Vheight
        {
            get { return vheight; }
            set { vheight = value; }
        }

        [System.Xml.Serialization.XmlElement()]

        public string UploadUrl
        {
            get { return uploadUrl; }
            set { uploadUrl = value; }
        }

        
        /// <summary>
        /// Usr1 to Usr5 are five more string values with no link in this class to User or Pwd.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]

        public string Usr1
        {
            get { return usr1; }
            set { usr1= value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string Usr2
        {
            get { return usr2; }
            set { usr2 = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string Usr3
        {
            get { return usr3; }
            set { usr3 = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string Usr4
        {
            get { return usr4; }
            set { usr4 = value; }
        }
        [System.Xml.Serialization.XmlElement()]

        public string Usr5
        {
            get { return usr5; }
            set { usr5 = value; }
        }
    }

    /// <summary>
    /// Holds no state. Each call resolves the path again and builds a new XmlSerializer.
    /// </summary>
    public class ModuleConfig
    {
        /// <summary>
        /// Returns the stored settings, or a default ModuleSettings when the file does not exist.
        /// Other failures reach the caller: a missing ConfigFile key gives a null path that
        /// FileStream rejects, and malformed XML makes Deserialize throw.
        /// </summary>
        public static ModuleSettings GetSettings()
        {
            ModuleSettings data = null;
            XmlSerializer xs = new XmlSerializer(typeof(ModuleSettings));
            try
            {
                string filePath = GetSettingsFile();
                // FileMode.Open needs the file to exist, and that is what raises the
                // FileNotFoundException handled below. A missing folder raises
                // DirectoryNotFoundException instead, which is not caught.
                FileStream fs = new FileStream(filePath, FileMode.Open);
                try
                {
                    data = (ModuleSettings)xs.Deserialize(fs);
                }
                finally
                {
                    // Closes the stream even when Deserialize throws, before the exception leaves
                    // the method.
                    fs.Close();
                }
            }
            catch (FileNotFoundException)
            {
                // Only a missing file lands here. The new object is not written back, so the file
                // stays absent until SaveSettings runs.
                data = new ModuleSettings();

            }
            return data;
        }

        public static void SaveSettings(ModuleSettings data)
        {
            string filePath = GetSettingsFile();
            XmlSerializer xs = new XmlSerializer(typeof(ModuleSettings));
            // FileMode.Create makes the file or truncates an existing one, so the old contents are
            // gone once the stream opens, before Serialize writes anything.
            FileStream fs = new FileStream(filePath, FileMode.Create);
            xs.Serialize(fs, data);
            fs.Close();
        }

     
        private static string GetSettingsFile()
        {
            // Reads the ConfigFile key from appSettings, which gives null when the key is missing.
            // A relative value resolves against the process's current directory, not necessarily
            // the executable's folder.
            return ConfigurationManager.AppSettings["ConfigFile"];
        }
    }
}
