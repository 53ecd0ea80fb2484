/*
 * Updates an installed application in place. It finds the install folder under Program Files,
 * stops and uninstalls the Windows service, and kills the client processes. It then downloads an
 * update archive into a staging subfolder and extracts it over the install folder. The service is
 * reinstalled and started whether or not the download or extraction succeeded. Failures are
 * carried between stages in updateError and serviceError instead of ending the run, and the last
 * block deletes the staging folder and picks the message box to show from them.
 */
using System;
using System.Configuration.Install;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Permissions;


namespace EPUpdate
{
    class Program
    {
        static void Main(string[] args)
        {
            string programFile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFileX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string urlString = "http://ep.pelreren.example/LyncAddin/Install/update";
            string basePath = "";
            string updatePath = "UpdateData";
            string updateFileName = "UpdateFiles.zip";
            string lyncProcessName = "Lync";
            string serviceName = "PELREREN Lync Messanger Service";
            string serviceFileName = "PELREREN_Lync_Service.exe";
            // updateError holds the download or extraction failure, and serviceError holds the
            // reinstall failure or, if there was none, the start failure. Both are rethrown only
            // at the end, after cleanup.
            Exception updateError = null;
            Exception serviceError = null;



            // The native Program Files folder is checked before the x86 one. If neither holds the
            // install folder, the process exits with code 0 without touching anything, so basePath
            // is never empty past this point.
            if (Directory.Exists(programFile + @"\PELREREN\PELREREN Lync Messenger"))
            {
                basePath = programFile + @"\PELREREN\PELREREN Lync Messenger";
            }
            else
            {
                if (Directory.Exists(programFileX86 + @"\PELREREN\PELREREN Lync Messenger"))
                {
                    basePath = programFileX86 + @"\PELREREN\PELREREN Lync Messenger";
                }
                else
                {
                    Environment.Exit(0);
                }
            }

                #region EPService Stop
                //서비스 종료
                ServiceController service = null;
                // Stopping is best effort: if the service is missing or already stopped, the
                // exception is swallowed and the update continues. WaitForStatus has no timeout,
                // so it blocks until the service reports Stopped.
                try
                {
                    service = new ServiceController(serviceName);
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                catch
                {
                }
                finally
                {
                    if (service != null) { service.Close(); }
                }
                #endregion

                #region EPService Uninstall
                //서비스 제거
                ServiceInstaller installer = null;
                try
                {
                    // 서비스 제거 프로세스
                    installer = new ServiceInstaller();
                    // assemblypath names the service executable. The same value is passed again
                    // when the service is reinstalled.
                    InstallContext context = new InstallContext(basePath, new string[] { "/assemblypath=" + basePath + @"\" + serviceFileName });
                    installer.ServiceName = serviceName;
                    installer.Context = context;
                    installer.Uninstall(null);
                }

                catch
                {
                }
                finally
                {
                    if (installer != null) { installer.Dispose(); }
                }
                #endregion
                
                #region EP Stop
                //ep 종료
                Process[] processes = null;
                // Every process with this name is killed and awaited so that files it holds open
                // can be overwritten. An exception from any Kill ends the loop and is swallowed.
                try
                {
                    processes = Process.GetProcessesByName(lyncProcessName);
                    processes.ToList().ForEach(s =>
                    {
                        s.Kill();
                        s.WaitForExit();
                    });
                }

                catch
                {
                }
                finally
                {
                    // The Process objects are closed to release their handles, even if killing
                    // stopped partway.
                    if (processes != null)
                    {
                        processes.ToList().ForEach(s =>
                        {
                            s.Close();
                        });
                    }

                }
                #endregion

                #region download File
                //다운로드
                try
                {
                    using (WebClient client = new WebClient())
                    {

                        // The staging folder is created first so that the download target path
                        // exists.
                        if (!Directory.Exists(basePath + @"\" + updatePath)) { Directory.CreateDirectory(basePath + @"\" + updatePath); }

                        // For example, the file is fetched from urlString + "/UpdateFiles.zip" and
                        // saved as basePath\UpdateData\UpdateFiles.zip.
                        client.DownloadFile(urlString + @"/" + updateFileName, basePath + @"\" + updatePath + @"\" + updateFileName);
                    }

                }

                catch (Exception ex)
                {
                    // The failure is only recorded, so the service is still reinstalled and
                    // started below.
                    updateError = ex;
                }

                #endregion


                #region Update
                //업데이트 진행
                try
                {
                    // 다운로드 실패: 압축을 풀지 않고 서비스만 다시 등록한다
                    if (updateError != null) { throw updateError; }

                    // The archive is read one entry at a time as a stream. Each entry's relative
                    // path is resolved against basePath, so "bin/a.dll" is written to
                    // basePath\bin\a.dll.
                    using (FileStream zipToOpen = new FileStream(basePath + @"\" + updatePath + @"\" + updateFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var unzip = new ZipInputStream(zipToOpen))
                    {
                        ZipEntry theEntry;
                        while ((theEntry = unzip.GetNextEntry()) != null)
                        {
                            // Directory entries are skipped, because folders are created on demand
                            // from each file's own path.
                            if (!theEntry.IsDirectory)
                            {
                                string fileName = Path.GetFileName(theEntry.Name);

                                string directoryName = Path.Combine(basePath, Path.GetDirectoryName(theEntry.Name));

                                string fullFileName = Path.Combine(directoryName, fileName);

                                // An entry whose resolved path leaves basePath, such as
                                // "..\x.dll", is skipped silently and does not fail the update.
                                if (!IsInsideFolder(basePath, fullFileName)) { continue; }

                                if (!Directory.Exists(directoryName)) { Directory.CreateDirectory(directoryName); }

                                // FileMode.Create overwrites existing files, which is why the
                                // processes and the service were stopped beforehand.
                                using (FileStream streamWriter = new FileStream(fullFileName, FileMode.Create, FileAccess.Write, FileShare.Write))
                                {
                                    int size = 2048;
                                    byte[] data = new byte[size];
                                    // Read returns bytes of the current entry only and returns 0
                                    // at its end. size is reused to hold the count actually read.
                                    while ((size = unzip.Read(data, 0, data.Length)) > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }

                                    streamWriter.Close();
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the download had failed, this is the same exception object rethrown
                    // above. Otherwise it is the extraction error.
                    updateError = ex;
                }

                #endregion

                #region Service Install
                //서비스 등록
                ServiceProcessInstaller processInstaller = null;
                ServiceInstaller serviceInstaller = null;
                try
                {
                    // The service is registered to run as LocalSystem with automatic start.
                    // Setting Parent ties the account setting to the service installer.
                    processInstaller = new ServiceProcessInstaller();
                    processInstaller.Account = ServiceAccount.LocalSystem;
                    serviceInstaller = new ServiceInstaller();
                    serviceInstaller.StartType = ServiceStartMode.Automatic;
                    serviceInstaller.ServiceName = serviceName;
                    serviceInstaller.Parent = processInstaller;

                    InstallContext context = new InstallContext(basePath, new string[] { "/assemblypath=" + basePath + @"\" + serviceFileName });
                    serviceInstaller.Context = context;
                    // Install is given a fresh empty state dictionary.
                    serviceInstaller.Install(new System.Collections.Specialized.ListDictionary());
                }

                catch (Exception ex)
                {
                    serviceError = ex;
                }
                finally
                {
                    if (serviceInstaller != null) { serviceInstaller.Dispose(); }
                    if (processInstaller != null) { processInstaller.Dispose(); }
                }
                #endregion

                #region Service Start
                // 서비스 시작
                try
                {
                    service = new ServiceController(serviceName);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running);
                }
                catch (Exception ex)
                {
                    // A start failure is kept only when reinstalling succeeded, so the earlier
                    // cause is the one reported.
                    if (serviceError == null) { serviceError = ex; }
                }
                finally
                {
                    if (service != null) { service.Close(); }
                }
                #endregion


                #region 종료
                //종료
                try
                {
                    // The staging folder is deleted before any stored error is rethrown. If Delete
                    // itself throws, that exception matches neither stored error and leads to the
                    // second failure message.
                    Directory.Delete(basePath + @"\" + updatePath, true);
                    if (updateError != null) { throw updateError; }
                    if (serviceError != null) { throw serviceError; }
                    MessageBox.Show("업데이트가 완료 되었습니다." + System.Environment.NewLine + "PELREREN Lync Messager를 실행 하시면 됩니다.", "업데이트 완료", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    // A reference comparison chooses the message: updateError means the update
                    // failed, and anything else means the files were updated but the service did
                    // not run. The exception is then rethrown out of Main.
                    if (ex == updateError)
                        MessageBox.Show("업데이트를 하지 못했습니다." + System.Environment.NewLine + "PELREREN Lync Messager를 다시 실행 해주세요", "업데이트 실패", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        MessageBox.Show("업데이트는 완료 되었으나 실행하지 못했습니다." + System.Environment.NewLine + "수동으로 실행 해주세요", "자동 실행문제", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    throw ex;
                }
                #endregion

        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Both paths go through GetFullPath, which resolves ".." segments. The root gets
            // exactly one trailing separator, so a sibling such as C:\App2 does not match C:\App.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Case is ignored, as in Windows paths.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetErrorMessage(Exception ex)
        {
            // Reads every public property of the innermost exception by reflection.
            PropertyInfo[] properties = ex.GetBaseException().GetType().GetProperties();
            StringBuilder sbException = new StringBuilder();
            foreach (PropertyInfo info in properties)
            {
                object value = info.GetValue(ex.GetBaseException(), null);
                // A null value is written as an empty string, giving one "Name : value" line per
                // property.
                value = value == null ? "" : value.ToString();
                sbException.AppendLine(info.Name + " : " + value);
            }
            return sbException.ToString();

        }
    }
}
