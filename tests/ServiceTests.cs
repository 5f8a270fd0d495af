/*
 * Exercises the service classes directly, without the form or the database: Ticker's event and
 * Stop, Controller's download of a file: URI into the configured folder, and LogWriter's file
 * output. Each test makes its own unique file name or marker, so output left by earlier runs
 * cannot satisfy its checks.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Evmeria.Orpheus.Service.Control;
using Evmeria.Orpheus.Service.Logging;
using Evmeria.Orpheus.Service.Regulator;
using Xunit;

namespace Evmeria.Orpheus.IM1.Harness.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void TickerRaisesTickWithItselfUntilStopped()
        {
            Ticker ticker = new Ticker(7, 100, "Prices");
            int ticks = 0;
            object sender = null;
            // The handler stops the ticker on its first tick, so over 600 ms at a 100 ms interval
            // exactly one tick should count; Interlocked covers ticks landing on different pool
            // threads.
            ticker.eTick += s => { sender = s; ticker.Stop(); Interlocked.Increment(ref ticks); };
            ticker.Start();
            Thread.Sleep(600);
            Assert.Same(ticker, sender);
            Assert.Equal(1, ticks);
        }

        [Fact]
        public void StartControllerDownloadsItsSourceAndThrowsForAMissingOne()
        {
            string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllText(source, "1,2");
            new Controller { Name = "Prices", Source = new Uri(source).AbsoluteUri }.StartController();
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DownloadFolder"]);
            Assert.Equal("1,2", File.ReadAllText(Path.Combine(folder, Path.GetFileName(source))));

            File.Delete(source);
            // Once the source is deleted, the same download must throw.
            Assert.ThrowsAny<Exception>(() => new Controller { Source = new Uri(source).AbsoluteUri }.StartController());
        }

        [Fact]
        public void LogWriterAppendsToTheConfiguredFile()
        {
            string marker = Guid.NewGuid().ToString();
            LogWriter.Log(marker, "ServiceTests", EventLogEntryType.Error);
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogFile"]);
            Assert.Contains("Error ServiceTests: " + marker, File.ReadAllText(file));
        }
    }
}
