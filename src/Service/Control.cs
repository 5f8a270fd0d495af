/*
 * Turns database rows into download jobs. Loader.Create reads the control sources of one loader
 * type through CommonAccess and builds one Controller per row. StartController then fetches that
 * controller's Source URL into the configured download folder and logs it. Controllers share no
 * state, and each call opens its own reader or WebClient.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using Evmeria.Orpheus.Service.CommonData;
using Evmeria.Orpheus.Service.Logging;

namespace Evmeria.Orpheus.Service.Control
{
    /// <summary>
    /// One control source of a loader type: downloads its Source URL into the DownloadFolder of
    /// the config in use.
    /// </summary>
    public class Controller
    {
        public int sourceIdentifier { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }

        public void StartController()
        {
            Uri source = new Uri(Source);
            // The folder is resolved under the application's base directory rather than the
            // working directory, and CreateDirectory does nothing when it already exists.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DownloadFolder"]);
            Directory.CreateDirectory(folder);
            // The local file keeps the last segment of the URL path, so sources whose paths end in
            // the same name land on the same file.
            string file = Path.Combine(folder, Path.GetFileName(source.LocalPath));
            using (WebClient client = new WebClient())
            {
                // A failed download throws out of StartController before the log line is written;
                // file: URIs download as well as web ones.
                client.DownloadFile(source, file);
            }
            LogWriter.LogInfomationMsg(string.Format("Downloaded {0} to {1}", Source, file), this.ToString());
        }
    }

    public class Loader
    {
        public List<Controller> Create(int loaderTypeID)
        {
            List<Controller> controllerList = new List<Controller>();
            CommonAccess cm = new CommonAccess();
            // Columns are looked up by name, and a NULL Name or Source makes GetString throw; the
            // reader is disposed once the loop ends.
            using (SqlDataReader sdr = cm.GetControlSources(loaderTypeID))
            {
                while (sdr.Read())
                {
                    controllerList.Add(new Controller
                    {
                        sourceIdentifier = sdr.GetInt32(sdr.GetOrdinal("ControlSourceID")),
                        Name = sdr.GetString(sdr.GetOrdinal("Name")),
                        Source = sdr.GetString(sdr.GetOrdinal("Source"))
                    });
                }
            }
            return controllerList;
        }
    }
}
