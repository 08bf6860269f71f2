using System;
using System.Data;
using Bramelia.Config;
using Bramelia.Socket;
using Bramelia.Utils;

namespace Bramelia.Example
{
    /// <summary>
    /// How a station program uses Bramelia: its settings, one log line, one alarm and one MySQL query.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Read from the file that the ConfigFile app setting names.
            ModuleSettings setting = ModuleConfig.GetSettings();
            FileOperts.writeToTXT2M(DateTime.Now + " " + setting.Title + " started");
            Alarm.SendAlarm("A10F");

            DbUtils db = new DbUtils();
            DataSet ds = db.ReturnDS("show tables", db.Con(setting.Mysql));
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
        }
    }
}
