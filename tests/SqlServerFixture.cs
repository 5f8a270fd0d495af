/*
 * Starts one SQL Server stub process for all tests in the SqlServer collection and removes it when
 * they finish. The constructor finds the repository root, writes three CSV sources and a data
 * script that points at them, builds the stub with dotnet and starts it on port 14330. It then
 * blocks until the stub reports that it is listening. Dispose kills the process and deletes the
 * temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Evmeria.Orpheus.IM1.Harness.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on the port of the test config, with sql/schema.sql and two
    /// loader types whose control sources are files in a temp folder.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        public readonly string SourceFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly Process server;

        public SqlServerFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "sql", "schema.sql"))) root = Path.GetDirectoryName(root);
            Directory.CreateDirectory(SourceFolder);
            foreach (string name in new[] { "a.csv", "b.csv", "c.csv" }) File.WriteAllText(Path.Combine(SourceFolder, name), name);
            string data = Path.Combine(SourceFolder, "data.sql");
            // Each CSV holds its own file name, and the Uri arguments format as file: URIs that
            // Controller can download.
            File.WriteAllText(data, string.Format(
                "INSERT INTO LoaderType (LoaderTypeID, Name) VALUES (1, 'Prices'), (2, 'Volumes');\n" +
                "INSERT INTO ControlSource (ControlSourceID, LoaderTypeID, Name, Source) VALUES " +
                "(10, 1, 'Price A', '{0}'), (11, 1, 'Price B', '{1}'), (20, 2, 'Volume C', '{2}');\n",
                new Uri(Path.Combine(SourceFolder, "a.csv")), new Uri(Path.Combine(SourceFolder, "b.csv")), new Uri(Path.Combine(SourceFolder, "c.csv"))));

            string output = Path.Combine(SourceFolder, "server");
            Process.Start(new ProcessStartInfo("dotnet", string.Format("build \"{0}\" -o \"{1}\"", Path.Combine(root, "stubs", "SqlServer"), output)) { UseShellExecute = false }).WaitForExit();
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" 14330 \"{1}\" \"{2}\"",
                Path.Combine(output, "SqlServer.dll"), Path.Combine(root, "sql", "schema.sql"), data))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string line;
            // The stub prints Listening only after running both scripts, so reaching that line
            // means the data is loaded; if output ends first, line is null and the assert fails.
            while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening")) { }
            Assert.NotNull(line);
        }

        public void Dispose()
        {
            server.Kill();
            Directory.Delete(SourceFolder, true);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
