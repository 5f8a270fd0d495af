/*
 * Runs the form's loader buttons and Loader.Create against the SQL Server stub started by
 * SqlServerFixture. Its data holds Prices with sources 10 and 11 and Volumes with source 20, each
 * a local CSV file. All tests sit in one xUnit collection, so they share that fixture and never
 * run in parallel with each other. Results are read from the form's log and from the file names
 * left in the download folder.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evmeria.Orpheus.Service.Control;
using Xunit;

namespace Evmeria.Orpheus.IM1.Harness.Tests
{
    [Collection("SqlServer")]
    public class LoaderJobTests
    {
        /// <summary>
        /// This folder is built from the same setting as in Controller.StartController, so the
        /// tests see exactly what the controllers downloaded.
        /// </summary>
        private readonly string downloads = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DownloadFolder"]);

        public LoaderJobTests()
        {
            // xUnit creates a new instance for every test, so this constructor wipes earlier
            // downloads before each one.
            if (Directory.Exists(downloads)) Directory.Delete(downloads, true);
        }

        private string[] Downloaded()
        {
            return Directory.Exists(downloads) ? Directory.GetFiles(downloads).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];
        }

        [Fact]
        public void LoadFillsTheLoaderListFromTheDatabase()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                FormDriver.AnswerMessageBoxes(form);
                // Calling the Load handler directly fills comboBoxLoaders with the two loader type
                // names from the fixture's data.
                FormDriver.Call(form, "EDTHarness_Load");
                Assert.Equal(new[] { "Prices", "Volumes" }, FormDriver.Control<ComboBox>(form, "comboBoxLoaders").Items.Cast<string>());
                // The form has given back the only pooled connection.
                using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Evmeria"].ConnectionString)) connection.Open();
            }
        }

        [Fact]
        public void LoaderCreateReturnsTheControlSourcesOfItsLoaderTypeAlone()
        {
            var controllers = new Loader().Create(1);
            // Loader type 1 must yield only sources 10 and 11 in this order; source 20 belongs to
            // type 2 and must be left out.
            Assert.Equal(new[] { "10 Price A", "11 Price B" }, controllers.Select(c => c.sourceIdentifier + " " + c.Name));
            Assert.EndsWith("a.csv", controllers[0].Source);
        }

        [Fact]
        public void DownloadStartsEveryControllerAfterItsTicker()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                FormDriver.Call(form, "btnRegulator_Click");
                string log = FormDriver.WaitForLog(form, "---All loaders complete---", 45);
                Assert.Contains(": Started Volume C file:", log);
                Assert.Contains(": Completed Price B (Control Source ID 11)", log);
                // All three fixture files arrive under their own names, which shows that every
                // controller of both loader types ran.
                Assert.Equal(new[] { "a.csv", "b.csv", "c.csv" }, Downloaded());
            }
        }

        [Fact]
        public void RunAllLoadersCountsDownThenRunsEveryLoaderType()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                FormDriver.Call(form, "btnAllLoaders_Click");
                string log = FormDriver.WaitForLog(form, "---All loaders complete---", 45);
                Assert.Contains(": Running: Prices", log);
                Assert.Contains(": Running: Volumes", log);
                // The countdown text must match exactly, dots and all.
                Assert.Contains("Waiting 30 seconds for results.......25....20....15....10....5......3.....2.....1", log);
                // The loaders-starting marker must appear in the log before the first controller's
                // Started line.
                Assert.True(log.IndexOf("---Loaders starting---") < log.IndexOf(": Started"));
                Assert.Equal(new[] { "a.csv", "b.csv", "c.csv" }, Downloaded());
            }
        }

        [Fact]
        public void RunLoaderRunsTheChosenLoaderTypeAndSkipsTheOthers()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                FormDriver.Control<ComboBox>(form, "comboBoxLoaders").Text = "Volumes";
                FormDriver.Call(form, "btnRunLoader_Click");
                string log = FormDriver.WaitForLog(form, "---All loaders complete---", 45);
                Assert.Contains(": Skipped: Prices", log);
                Assert.Contains(": Running: Volumes", log);
                Assert.Contains(": Completed Volume C (Control Source ID 20)", log);
                // With only Volumes chosen, source 20 is the only one that runs, so c.csv is the
                // only file downloaded.
                Assert.Equal(new[] { "c.csv" }, Downloaded());
            }
        }

        [Fact]
        public void RunLoaderWithNothingChosenSkipsEveryLoaderType()
        {
            using (IM1HarnessForm form = FormDriver.Create())
            {
                // With no loader chosen, nothing is left running, so the log is read at once
                // without waiting.
                FormDriver.Call(form, "btnRunLoader_Click");
                string log = FormDriver.Log(form);
                Assert.Contains(": Skipped: Prices", log);
                Assert.Contains(": Skipped: Volumes", log);
                Assert.DoesNotContain("Running:", log);
            }
        }
    }
}
