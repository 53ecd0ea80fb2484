/*
 * Runs the built EPUpdate.exe under Mono as a child process. http_proxy points it at the fixture's
 * server, and SERVICE_RECORDS points the service stubs at a folder chosen by each test. Each test
 * first sets up the install folder, the service record and the update zip. It then finds the
 * program's closing window with xdotool, clicks OK, and checks the files, the service log and the
 * server output. Tests share the fixture's update folder, so each one writes or deletes
 * UpdateFiles.zip itself, and each deletes /PELREREN when it ends.
 */
using System.Diagnostics;
using System.IO.Compression;
using Xunit;

namespace PELREREN.Lync.Tests
{
    /// <summary>
    /// EPUpdate run as its users run it, under Mono, against the portal stand-in.
    /// </summary>
    [Collection("portal")]
    public class UpdaterTests
    {
        // Under Mono the program files folder is "", and MONO_IOMAP maps the backslashes.
        const string InstallFolder = "/PELREREN/PELREREN Lync Messenger";
        const string Service = "PELREREN Lync Messanger Service";
        readonly PortalFixture portal;

        public UpdaterTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        /// <summary>
        /// The updater runs in work and reaches portal.example through http_proxy. SERVICE_RECORDS
        /// decides where the ServiceController stub keeps its records.
        /// </summary>
        Process StartUpdater(string work, string records)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(portal.Root, "EPUpdate/bin", portal.Config, "net48/EPUpdate.exe"))
            {
                WorkingDirectory = work, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.Environment["MONO_IOMAP"] = "all";
            start.Environment["http_proxy"] = portal.Proxy;
            start.Environment["SERVICE_RECORDS"] = records;
            return Process.Start(start);
        }

        /// <summary>
        /// Returns xdotool's trimmed output. search prints one window id per line, or nothing when
        /// no window matches.
        /// </summary>
        static string Xdotool(params string[] args)
        {
            var start = new ProcessStartInfo("xdotool") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in args) start.ArgumentList.Add(arg);
            using var process = Process.Start(start);
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text.Trim();
        }

        /// <summary>
        /// Rebuilds UpdateFiles.zip in the shared update folder from pairs of entry name and text.
        /// Disposal when the method returns closes the zip before any updater fetches it.
        /// </summary>
        void Publish(params (string, string)[] files)
        {
            string zipFile = Path.Combine(portal.UpdateFolder, "UpdateFiles.zip");
            File.Delete(zipFile);
            using var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create);
            foreach (var (name, text) in files)
            {
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }
        }

        // The closing window shows its title and an OK button; OK ends the program.
        static void PressOk(Process updater, string title)
        {
            // Polls every 500 ms, for about a minute, until a window named exactly OK exists and
            // some window carries the title. If the updater exits first, the wait ends and the
            // assertion fails.
            string ok = "";
            bool shown = false;
            for (int i = 0; i < 120 && !shown && !updater.HasExited; i++)
            {
                Thread.Sleep(500);
                ok = Xdotool("search", "--name", "^OK$");
                shown = ok != "" && Xdotool("search", "--name", ".").Split('\n').Any(w => Xdotool("getwindowname", w) == title);
            }
            Assert.True(shown);
            // Clicks at 5,5 in the first OK window once a second, up to 30 times, until the
            // updater exits.
            for (int i = 0; i < 30 && !updater.HasExited; i++)
            {
                Xdotool("mousemove", "--window", ok.Split('\n')[0], "5", "5", "click", "1");
                updater.WaitForExit(1000);
            }
            Assert.True(updater.HasExited);
        }

        /// <summary>
        /// A record marked installed and running, plus the install folder, make the updater treat
        /// the product as installed. The returned folder is passed on as SERVICE_RECORDS.
        /// </summary>
        static string InstalledAndRunning(string work)
        {
            string records = Path.Combine(work, "services");
            Directory.CreateDirectory(records);
            File.WriteAllLines(Path.Combine(records, Service + ".txt"), new[] { "installed=True", "status=Running" });
            Directory.CreateDirectory(InstallFolder);
            return records;
        }

        [Fact]
        public void UpdateReplacesFilesRestartsServiceAndEndsLync()
        {
            string work = Directory.CreateTempSubdirectory("epupdate").FullName;
            string records = InstalledAndRunning(work);
            // The ../evil.txt entry names a path outside the install folder, and the checks below
            // expect it to be written nowhere.
            Publish(("sub/file.txt", "new file"), ("main.txt", "main"), ("../evil.txt", "outside"));
            // A copy of sleep named Lync runs for 300 seconds, and the updater is expected to end
            // it within five seconds.
            File.Copy("/bin/sleep", Path.Combine(work, "Lync"));
            using var lync = Process.Start(Path.Combine(work, "Lync"), "300");

            using var updater = StartUpdater(work, records);
            try
            {
                PressOk(updater, "업데이트 완료");

                Assert.Equal(0, updater.ExitCode);
                Assert.Equal("new file", File.ReadAllText(InstallFolder + "/sub/file.txt"));
                Assert.Equal("main", File.ReadAllText(InstallFolder + "/main.txt"));
                Assert.False(File.Exists("/PELREREN/evil.txt") || File.Exists(Path.Combine(work, "evil.txt")));
                Assert.False(Directory.Exists(InstallFolder + "/UpdateData"));
                Assert.True(portal.Printed("UPDATE UpdateFiles.zip"));
                // The service must be stopped, uninstalled, installed and started in exactly that
                // order, and left running.
                Assert.Equal(new[] { "Stop", "Uninstall", "Install", "Start" }, File.ReadAllLines(Path.Combine(records, Service + ".log")));
                Assert.Contains("status=Running", File.ReadAllLines(Path.Combine(records, Service + ".txt")));
                Assert.True(lync.WaitForExit(5000));
            }
            finally
            {
                // Removing /PELREREN lets NotInstalledEndsAtOnceAndDownloadsNothing start with no
                // install folder.
                Directory.Delete("/PELREREN", true);
                if (!lync.HasExited) lync.Kill();
                if (!updater.HasExited) updater.Kill();
            }
        }

        [Fact]
        public void FailedDownloadKeepsTheFilesAndServiceAndSaysSo()
        {
            string work = Directory.CreateTempSubdirectory("epupdate").FullName;
            string records = InstalledAndRunning(work);
            File.WriteAllText(InstallFolder + "/main.txt", "old");
            File.Delete(Path.Combine(portal.UpdateFolder, "UpdateFiles.zip"));

            using var updater = StartUpdater(work, records);
            try
            {
                PressOk(updater, "업데이트 실패");

                Assert.NotEqual(0, updater.ExitCode);
                Assert.Equal("old", File.ReadAllText(InstallFolder + "/main.txt"));
                // The service still goes through the full stop, reinstall and start, and the old
                // file stays.
                Assert.Equal(new[] { "Stop", "Uninstall", "Install", "Start" }, File.ReadAllLines(Path.Combine(records, Service + ".log")));
                Assert.Contains("status=Running", File.ReadAllLines(Path.Combine(records, Service + ".txt")));
            }
            finally
            {
                Directory.Delete("/PELREREN", true);
                if (!updater.HasExited) updater.Kill();
            }
        }

        [Fact]
        public void FailedServiceInstallIsNotReportedAsDone()
        {
            string work = Directory.CreateTempSubdirectory("epupdate").FullName;
            Directory.CreateDirectory(InstallFolder);
            Publish(("main.txt", "main"));
            // The service records cannot be written: the service manager refuses every action.
            File.WriteAllText(Path.Combine(work, "records"), "");

            // Reads under that path find no record either, so the service always counts as not
            // installed.
            using var updater = StartUpdater(work, Path.Combine(work, "records", "services"));
            try
            {
                PressOk(updater, "자동 실행문제");

                Assert.NotEqual(0, updater.ExitCode);
                // The files are still replaced; only the exit code and the window title report the
                // failure.
                Assert.Equal("main", File.ReadAllText(InstallFolder + "/main.txt"));
            }
            finally
            {
                Directory.Delete("/PELREREN", true);
                if (!updater.HasExited) updater.Kill();
            }
        }

        [Fact]
        public void NotInstalledEndsAtOnceAndDownloadsNothing()
        {
            // Relies on every other test having deleted /PELREREN.
            Assert.False(Directory.Exists(InstallFolder));
            string work = Directory.CreateTempSubdirectory("epupdate").FullName;
            string before = portal.Output;

            using var updater = StartUpdater(work, Path.Combine(work, "services"));

            Assert.True(updater.WaitForExit(30000));
            Assert.Equal(0, updater.ExitCode);
            // No new server output means nothing was downloaded, and no records folder means no
            // service action was taken.
            Assert.Equal(before, portal.Output);
            Assert.False(Directory.Exists(Path.Combine(work, "services")));
        }
    }
}
