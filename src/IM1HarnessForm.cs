/*
 * Drives the loaders and the regulator Windows service by hand from a form. Loader types are read
 * from the database through CommonAccess, and each button starts one Ticker per chosen type. When
 * a Ticker fires, t_eEvent asks Loader for controllers and runs each one in the background; Notify
 * reports back on the form's thread, and loaderCount tracks how many are still running. timer1
 * polls the service status every second, and timer2 prints a thirty-second countdown. The two
 * radio buttons swap which config file sits under the harness's config name, then relaunch the
 * program.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Evmeria.Orpheus.Service.CommonData;
using Evmeria.Orpheus.Service.Control;
using Evmeria.Orpheus.Service.Logging;
using Evmeria.Orpheus.Service.Regulator;
using System.Threading;
using System.ServiceProcess;
using System.Diagnostics;
using System.Security.Principal;
using EventLogEntryType = Evmeria.Orpheus.Service.Logging.EventLogEntryType;

namespace Evmeria.Orpheus.IM1.Harness
{
    public partial class IM1HarnessForm : Form
    {
        /// <summary>
        /// Set at load when a command-line argument contains useregconf. The next radioButton2
        /// change event sees it, clears it and returns, so checking radioButton2 from code does not
        /// ask for another restart.
        /// </summary>
        public bool useRegConf = false;
        /// <summary>
        /// Filled by ranAsAdmin at load and shown only in the stop/start error message; it stays
        /// false if the role check throws.
        /// </summary>
        public bool isAdmin = false;

        /// <summary>
        /// Seconds left in the countdown that timer2 prints. timer2_Tick lowers it once per tick
        /// and puts it back to 30 when it stops.
        /// </summary>
        public int countdownTimer = 30;
        /// <summary>
        /// Controllers started but not yet reported by Notify: t_eEvent adds one per controller and
        /// Notify subtracts one, so three controllers count 3, 2, 1, 0, and the all-complete line
        /// is written at 0. Both sides run on the form's thread.
        /// </summary>
        public int loaderCount = 0;

        /// <summary>
        /// Holds the Tickers of the latest run; each button click replaces it with a new list.
        /// </summary>
        private List<Ticker> tickList = null;

        public IM1HarnessForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts a Ticker for every loader type the database returns, without the countdown or log
        /// lines that the other two buttons write.
        /// </summary>
        private void btnRegulator_Click(object sender, EventArgs e)
        {
            try
            {
                tickList = new List<Ticker>();
                // Sleeps ten seconds on the form's thread before reading loader types, so the
                // window does not respond during that time.
                Thread.Sleep(10000);

                CommonAccess cm = new CommonAccess();
                using (SqlDataReader sdr = cm.GetLoaderTypes())
                while (sdr.Read())
                {
                    // Each Ticker gets the type's ID, 30000 and its name; t_eEvent later reads
                    // them back as Identifier and Master.
                    Ticker t = new Ticker(sdr.GetInt32(sdr.GetOrdinal("LoaderTypeID")), 30000, sdr.GetString(sdr.GetOrdinal("Name")));
                    t.eTick += new RegulatorHandler(t_eEvent);
                    t.Start();
                    tickList.Add(t);
                }
            }
            catch (Exception ex)
            {
                // Errors from the database read or Ticker setup are only logged and are not shown
                // on the form.
                LogWriter.Log(ex.ToString(), this.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Runs when a Ticker fires. It stops that Ticker so it handles one round, asks Loader for
        /// the controllers of its loader type and starts each one in the background.
        /// </summary>
        void t_eEvent(object sender)
        {
            // Tickers and callbacks run on other threads, and Mono's controls are not safe to
            // change from them: the work is handed to the form's thread.
            if (InvokeRequired) { Invoke(new RegulatorHandler(t_eEvent), sender); return; }
            try
            {
                (sender as Ticker).Stop();
                // Identifier holds the LoaderTypeID the Ticker was built with.
                int LoaderTypeID = (sender as Ticker).Identifier;
                LogWriter.LogInfomationMsg(string.Format("Handling tick for Master: {0} with LoadTypeID {1}", (sender as Ticker).Master, LoaderTypeID), this.ToString());
                Loader l = new Loader();
                // An empty list starts nothing and leaves loaderCount unchanged, so no
                // all-complete line is written for that type.
                List<Controller> controllerList = l.Create(LoaderTypeID);
                foreach (Controller c in controllerList)
                {
                    //-----------------------------------------------------

                    textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Started " + c.Name + " " + c.Source + Environment.NewLine;


                    //-----------------------------------------------------
                    //Call back for asynch process
                    AsyncCallback notify = new AsyncCallback(Notify);
                    // StartController runs through the delegate's BeginInvoke. The delegate itself
                    // is passed as the state object so that Notify can call EndInvoke on it and
                    // get the Controller back.
                    AsynchDel async = new AsynchDel(StartController);
                    async.BeginInvoke(c, notify, async);
                    // Counted here on the form's thread; Notify must also run on this thread, so
                    // no completion for these controllers is handled before this loop ends.
                    loaderCount++;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex.ToString(), this.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Body of each background run. It catches and logs any failure, so EndInvoke in Notify
        /// returns the same Controller instead of rethrowing.
        /// </summary>
        private Controller StartController(Controller c)
        {
            try
            {
                c.StartController();
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex.ToString(), this.ToString(), EventLogEntryType.Error);
            }
            return c;
        }

        /// <summary>
        /// Completion callback for each background run. It arrives on a worker thread and is
        /// re-sent to the form's thread with Invoke, which blocks that worker until the form has
        /// handled it.
        /// </summary>
        private void Notify(IAsyncResult res)
        {
            if (InvokeRequired) { Invoke(new AsyncCallback(Notify), res); return; }
            AsynchDel deleg = (AsynchDel)res.AsyncState;
            Controller c = deleg.EndInvoke(res);
            LogWriter.LogInfomationMsg(string.Format("Control Source: {0}\r\nSourceID: {1} \r\nFinished", c.Name, c.sourceIdentifier.ToString()), this.ToString());
            textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": " + string.Format("Completed {0} (Control Source ID {1})", c.Name, c.sourceIdentifier.ToString()) + Environment.NewLine;
            loaderCount--;
            // The all-complete line appears when the last outstanding controller finishes,
            // counting every controller still running from any round.
            if (loaderCount == 0)
            {
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": ---All loaders complete---" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Load-time checks cover where the program runs, which config files exist and the
        /// command-line flag; then the status poll starts and the loader list is filled. Each Close
        /// followed by return skips the rest of setup.
        /// </summary>
        private void EDTHarness_Load(object sender, EventArgs e)
        {
            //-------------------------------------------------
            //check startup path of app, is it where we expect?
            if (Application.StartupPath != "C:\\Program Files (x86)\\Selvoto\\EDT")
            {
                // The folder is compared as an exact string, so a different case or a trailing
                // separator also triggers the prompt. Cancel closes the form; OK goes on from the
                // current folder.
                if (MessageBox.Show("This application should be ran from C:\\Program Files (x86)\\Selvoto\\EDT" + Environment.NewLine + "Are you sure you want to run the application from this directory?" + Environment.NewLine + "Doing so may result in errors.", "Move of application required", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    //continue
                }
                else
                {
                    this.Close();
                    return;
                }
            }

            //-------------------------------------------------
            //check if config files exist
            if (!File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config") && !File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.Service.Regulator.exe.config"))
            {
                // Reached only when neither config file exists; OK carries on without one.
                if (MessageBox.Show("This application requires a file named either Evmeria.Orpheus.IM1.Harness.exe.config or Evmeria.Orpheus.Service.Regulator.exe.config to be located within the same directory." + Environment.NewLine + "Are you sure you want to run the application without a config?" + Environment.NewLine + "Doing so may result in errors.", "Application config required", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    //continue
                }
                else
                {
                    this.Close();
                    return;
                }
            }
            else
            {
                // Only the regulator config exists. On OK it is copied under the harness's config
                // name and a fresh instance is started, so the new process starts with the copied
                // config; on Cancel, setup carries on here.
                if (!File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config") && File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.Service.Regulator.exe.config"))
                {
                    if (MessageBox.Show("Evmeria.Orpheus.IM1.Harness.exe.config was not found." + Environment.NewLine + "Do you wish to use a copy of the Evmeria.Orpheus.Service.Regulator.exe.config?" + Environment.NewLine+ "NOT doing so may result in errors.", "Application config required", MessageBoxButtons.OKCancel) == DialogResult.OK)

                        {
                            File.Copy(Application.StartupPath + "\\" + "Evmeria.Orpheus.Service.Regulator.exe.config", Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config");
                            System.Threading.Thread.Sleep(500);
                        Process.Start(Path.Combine(Application.StartupPath, "Evmeria.Orpheus.IM1.Harness.exe"));
                            this.Close();
                            return;
                        }
                }
            }


            //-------------------------------------------------
            // The first element is the executable path, followed by the arguments.
            string[] args = Environment.GetCommandLineArgs();

            foreach (string arg in args)
            {
                // The match is case-insensitive and by substring, so any argument containing
                // useregconf selects the regulator config button.
                if (arg.ToLower().Contains("useregconf"))
                {
                    useRegConf = true;
                    // Setting Checked here raises radioButton2_CheckedChanged, which finds
                    // useRegConf set and returns without prompting.
                    radioButton2.Checked = true;
                }
            }

            ranAsAdmin();

            // Polling starts after ranAsAdmin and runs at the timer's 1000 ms interval.
            timer1.Start();

            //-------------------------------------------------
            //get list of loaders
            CommonAccess cm = new CommonAccess();
            // The combo box holds loader type names only; btnRunLoader_Click finds the ID again by
            // matching the name.
            using (SqlDataReader sdr = cm.GetLoaderTypes())
            while (sdr.Read())
            {
                comboBoxLoaders.Items.Add(sdr.GetString(sdr.GetOrdinal("Name")));
            }

        }

        /// <summary>
        /// Runs a ten-second pause, then starts the countdown and one Ticker per loader type.
        /// </summary>
        private void btnAllLoaders_Click(object sender, EventArgs e)
        {
            textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Logging started - All Loaders" + Environment.NewLine;
            try
            {
                tickList = new List<Ticker>();
                // The sleep holds the form's thread, and timer2 cannot tick until this handler
                // returns, so the countdown begins only after the loop has run.
                Thread.Sleep(10000);
                timer2.Start();

                CommonAccess cm = new CommonAccess();
                using (SqlDataReader sdr = cm.GetLoaderTypes())
                while (sdr.Read())
                {
                    int Id = sdr.GetInt32(sdr.GetOrdinal("LoaderTypeID"));
                    string text = sdr.GetString(sdr.GetOrdinal("Name"));
                    textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Running: " + text + Environment.NewLine;

                    // The same 30000 is given to every Ticker; the message below announces a
                    // thirty-second wait, which timer2's countdown spans.
                    Ticker t = new Ticker(Id, 30000, text);
                    t.eTick += new RegulatorHandler(t_eEvent);
                    t.Start();
                    tickList.Add(t);
                }

                // No newline here, because timer2_Tick appends the countdown to this same line.
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Waiting 30 seconds for results...";
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex.ToString(), this.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Works like running all loaders, but only loader types whose trimmed name equals the
        /// trimmed combo text get a Ticker; the others are logged as skipped. With no match, the
        /// countdown still runs though no Ticker was started.
        /// </summary>
        private void btnRunLoader_Click(object sender, EventArgs e)
        {
            try
            {
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Logging started - Single loader: " + comboBoxLoaders.Text + Environment.NewLine;

                tickList = new List<Ticker>();
                Thread.Sleep(10000);
                timer2.Start();

                CommonAccess cm = new CommonAccess();
                using (SqlDataReader sdr = cm.GetLoaderTypes())
                while (sdr.Read())
                {
                    int Id = sdr.GetInt32(sdr.GetOrdinal("LoaderTypeID"));
                    string text = sdr.GetString(sdr.GetOrdinal("Name"));
                    // The comparison is exact apart from surrounding spaces, so a difference in
                    // case counts as no match; two types with the same name would both run.
                    if (text.Trim() == comboBoxLoaders.Text.Trim())
                    {
                        textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Running: " + text + Environment.NewLine;

                        Ticker t = new Ticker(Id, 30000, text);
                        t.eTick += new RegulatorHandler(t_eEvent);
                        t.Start();
                        tickList.Add(t);
                    }
                    else
                    {
                        textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Skipped: " + text + Environment.NewLine;
                    }
                }

                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Waiting 30 seconds for results...";
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex.ToString(), this.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Toggles the regulator service. Any status other than Stopped, including pending states,
        /// sends Stop; Stopped sends Start.
        /// </summary>
        private void regServiceStopStartBtn_Click(object sender, EventArgs e)
        {
            //-------------------------------------------------
            try
            {
                ServiceController service = new ServiceController("EvmeriaRegulator");
                // Each wait allows up to ten seconds. WaitForStatus throws if the status is not
                // reached in time, and that lands in the catch below.
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);

                if (service.Status.ToString().ToLower() != "stopped")
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": EvmeriaRegulator service stopped" + Environment.NewLine;
                }
                else
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": EvmeriaRegulator service started" + Environment.NewLine;
                }

            }
            catch (Exception xx)
            {
                // isAdmin is shown because stopping or starting a Windows service usually needs
                // administrator rights.
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": EvmeriaRegulator service stop/start issue. Please try again." + xx.Message + " (ran as admin=" + isAdmin + ")" + Environment.NewLine;
            }
        }

        /// <summary>
        /// Each second, reads the service status into the label, creating and closing a new
        /// controller on every tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            //-------------------------------------------------
            //get status of windows service
            try
            {
                ServiceController service = new ServiceController("EvmeriaRegulator");

                regServiceStatusLabel.Text = service.Status.ToString();
                service.Close();

            }
            catch (Exception xx)
            {
                // Any failure, such as the service not being installed, stops polling for good;
                // only a restart of the program turns it back on.
                timer1.Stop();
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": EvmeriaRegulator service check error: " + xx.Message + Environment.NewLine;
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": Service check timer stopped. Restart application to begin."  + Environment.NewLine;
                regServiceStatusLabel.Text = "ERROR";
            }
        }

        /// <summary>
        /// Switches to the regulator config. The harness config is renamed to .notrequired,
        /// replacing any older one, and the regulator config is copied in its place. The program
        /// then restarts with the useRegConf argument so the new instance shows this button
        /// checked.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            //-------------------------------------------------
            //swap app config
            try
            {
                // One-shot guard set at load; clearing it lets later changes by the user reach the
                // prompt.
                if (useRegConf == true)
                {
                    useRegConf = false;
                    return;
                }

                // The event also fires when this button is unchecked; only the checked case acts.
                if (radioButton2.Checked)
                {
                    if (MessageBox.Show("Restart of IM1 Harness required. Continue?", "Restart of application required", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        //move Evmeria.Orpheus.IM1.Harness.exe.config to Evmeria.Orpheus.IM1.Harness.exe.config.notrequired

                        if (File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config"))
                        {
                            if (File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config.notrequired")) File.Delete(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config.notrequired");
                            System.Threading.Thread.Sleep(100);
                            File.Move(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config", Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config.notrequired");
                            System.Threading.Thread.Sleep(100);
                        }

                        //copy Evmeria.Orpheus.Service.Regulator.exe.config to Evmeria.Orpheus.IM1.Harness.exe.config
                        if (File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.Service.Regulator.exe.config"))
                        {
                            File.Copy(Application.StartupPath + "\\" + "Evmeria.Orpheus.Service.Regulator.exe.config", Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config");
                            System.Threading.Thread.Sleep(1000);
                            // This argument is matched at load to preselect radioButton2.
                            Process.Start(Path.Combine(Application.StartupPath, "Evmeria.Orpheus.IM1.Harness.exe"), "useRegConf");
                            this.Close();
                        }
                        else MessageBox.Show(Application.StartupPath + "\\" + "Evmeria.Orpheus.Service.Regulator.exe.config" + " - NOT FOUND");
                    }
                }
            }
            catch (Exception xx)
            {
                MessageBox.Show("Error: " + xx.Message);
            }
        }

        /// <summary>
        /// Switches back to the harness's own config. A harness config next to a .notrequired
        /// backup is taken to be the copied regulator one and deleted, the backup is moved back,
        /// and the program restarts without arguments.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            //-------------------------------------------------
            //swap app config	    
            try
            {
                if (radioButton1.Checked)
                {
                    // On Cancel the button stays checked, but no file changes and no restart
                    // happens.
                    if (MessageBox.Show("Restart of IM1 Harness required. Continue?", "Restart of application required", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        //delete Evmeria.Orpheus.IM1.Harness.exe.config if a .notrequired copy exists
                        if (File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config.notrequired") && File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config"))
                        {
                            // Deleted only when a backup exists to restore, so a harness config
                            // without a backup is kept.
                            File.Delete(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config");
                            System.Threading.Thread.Sleep(250);
                        }

                        //move Evmeria.Orpheus.IM1.Harness.exe.config.notrequired back to Evmeria.Orpheus.IM1.Harness.exe.config
                        if (!File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config"))
                        {
                            if (File.Exists(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config.notrequired"))
                            {
                                File.Move(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config.notrequired", Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config");
                                System.Threading.Thread.Sleep(1000);
                                Process.Start(Path.Combine(Application.StartupPath, "Evmeria.Orpheus.IM1.Harness.exe"));
                                this.Close();
                            }
                            else MessageBox.Show(Application.StartupPath + "\\" + "Evmeria.Orpheus.IM1.Harness.exe.config" + " - NOT FOUND");
                        }
                        else
                        {
                            // A harness config already exists with no backup to restore, so it is
                            // kept and the program just restarts.
                            System.Threading.Thread.Sleep(1000);
                            Process.Start(Path.Combine(Application.StartupPath, "Evmeria.Orpheus.IM1.Harness.exe"));
                            this.Close();
                        }
                    }
                }
            }
            catch (Exception xx)
            {
                MessageBox.Show("Error: " + xx.Message);
            }
        }

        /// <summary>
        /// Sets isAdmin from whether the current Windows identity is in the built-in Administrators
        /// role; any failure leaves it false.
        /// </summary>
        private void ranAsAdmin()
        {
            try
            {
                var identity = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(identity);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Countdown for the loader buttons, one tick per second from 30. It writes 25, 20, 15, 10
        /// and 5 with dots in between, then .....3 to .....1 followed by a line break, and the
        /// loaders-starting line at 1.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            countdownTimer--;

            if (countdownTimer == 25) { textBoxLogging.Text = textBoxLogging.Text + "25"; }
            else if (countdownTimer == 20) { textBoxLogging.Text = textBoxLogging.Text + "20"; }
            else if (countdownTimer == 15) { textBoxLogging.Text = textBoxLogging.Text + "15"; }
            else if (countdownTimer == 10) { textBoxLogging.Text = textBoxLogging.Text + "10"; }
            else if (countdownTimer == 5) { textBoxLogging.Text = textBoxLogging.Text + "5"; }
            else if (countdownTimer == 3) { textBoxLogging.Text = textBoxLogging.Text + ".....3"; }
            else if (countdownTimer == 2) { textBoxLogging.Text = textBoxLogging.Text + ".....2"; }
            else if (countdownTimer == 1) { textBoxLogging.Text = textBoxLogging.Text + ".....1" + Environment.NewLine; }
            else if (countdownTimer == 0) { textBoxLogging.Text = textBoxLogging.Text + ""; }
            else { textBoxLogging.Text = textBoxLogging.Text + "."; }


            // At 1 the starting line is written. On the next tick the count is 0, so the timer
            // stops and resets to 30 for the next run, making thirty ticks in all.
            if (countdownTimer == 1)
            {
                textBoxLogging.Text = textBoxLogging.Text + DateTime.Now + ": ---Loaders starting---" + Environment.NewLine;
            }
            else if(countdownTimer <= 1)
            {
                timer2.Stop();
                countdownTimer = 30;
            }
        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }
    }
}
