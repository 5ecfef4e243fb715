/*
 * Deletes aged PDF files under the configured download folder on a timer, then removes folders
 * that are left empty. The constructor captures the current ShellSettings and subscribes to
 * changes, so each pass of RunAsync reads the latest CleanUpPDF and PDFDownloadFolder. RunAsync
 * waits, calls CleanUpDownloadedFiles unless the setting is Never or a pass is flagged busy, waits
 * again and repeats until cancelled. CleanUpDownloadedFiles turns the setting text into a day,
 * month or year offset and deletes each matching file, clearing its read-only flag first.
 */
using TordaBex.Models.Settings;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TordaBex.Functions
{
    public class CleanUp : ICleanUp
    {
        private ShellSettings _shellSettings;
        /// <summary>
        /// Set while CleanUpDownloadedFiles runs; the loop does not start a pass while it is true,
        /// and the finally block clears it even after a failure.
        /// </summary>
        private bool isBusy = false;

        public CleanUp(IOptionsMonitor<ShellSettings> shellSettingsMonitor)
        {
            _shellSettings = shellSettingsMonitor.CurrentValue;

            // Subscribing keeps _shellSettings current after configuration reloads without
            // restarting the loop.
            shellSettingsMonitor.OnChange(ShellSettingsChanged);
        }

        private void ShellSettingsChanged(ShellSettings shellSettings)
        {
            _shellSettings = shellSettings;
        }

        /// <summary>
        /// async void, so the caller cannot await it. The first pass comes five minutes after
        /// start, then one every thirty minutes (5 + 25).
        /// </summary>
        public async void RunAsync(CancellationToken stoppingToken)
        {
            try
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    // Cancelling the token during either delay throws an
                    // OperationCanceledException, caught below, which ends the loop quietly.
                    await Task.Delay(5 * 60 * 1000, stoppingToken);

                    // A null setting counts as Never, so no pass runs.
                    var CleanUpPDF = _shellSettings.CleanUpPDF ?? "Never";

                    if (CleanUpPDF != "Never" && !isBusy)
                    {
                        CleanUpDownloadedFiles(CleanUpPDF, stoppingToken);
                    }

                    await Task.Delay(25 * 60 * 1000, stoppingToken);
                }
            }
            catch (OperationCanceledException)//TaskCanceled
            { }

        }

        /// <summary>
        /// Setting text other than the eight listed periods leaves all three offsets at zero, so no
        /// file is deleted, though empty folders are still removed. The first exception from any
        /// file or folder ends the whole pass, and the remaining folders wait for the next pass.
        /// </summary>
        public void CleanUpDownloadedFiles(string CleanUpPDF, CancellationToken stoppingToken)
        {
            //-1 är 1 dag tillbaka i tiden, -2 2 dagar etc
            int Days;

            //-1 är 1 månad tillbaka i tiden, -2 2 månader tillbaka etc
            int Months;

            //-1 är 1 år tillbaka i tiden, -2 2 år tillbaka etc
            int Years;

            try
            {
                isBusy = true;

                // Expands variables such as %ProgramData% in the path. GetDirectories returns
                // folders below that path, not the path itself, so PDFs lying directly in it are
                // not examined.
                var folders = Directory.GetDirectories(@Environment.ExpandEnvironmentVariables(_shellSettings.PDFDownloadFolder.Trim()), "", SearchOption.AllDirectories);

                // Each chain starts at 0 and changes only on an exact match, so at most one of
                // Days, Months and Years ends up negative. For example, "2 Months" gives Days 0,
                // Months -2 and Years 0, so only files created at or before now minus two months
                // are deleted.
                Days = CleanUpPDF == "1 Day" ? -1 : 0;
                Days = CleanUpPDF == "2 Days" ? -2 : Days;
                Days = CleanUpPDF == "3 Days" ? -3 : Days;

                Months = CleanUpPDF == "1 Month" ? -1 : 0;
                Months = CleanUpPDF == "2 Months" ? -2 : Months;
                Months = CleanUpPDF == "3 Months" ? -3 : Months;
                Months = CleanUpPDF == "6 Months" ? -6 : Months;

                Years = CleanUpPDF == "1 Year" ? -1 : 0;


                folders.ToList().ForEach(folder =>
                {
                    stoppingToken.ThrowIfCancellationRequested();
 
                    var dir = new DirectoryInfo(folder);

                    foreach (var file in dir.GetFiles("*.pdf"))
                    {
                        // Only an exact lowercase .pdf extension passes, whatever the search
                        // pattern matched.
                        if (file.Extension == ".pdf")
                        {
                            if (Days < 0)
                            {
                                if (file.CreationTime <= DateTime.Now.AddDays(Days))
                                {
                                    stoppingToken.ThrowIfCancellationRequested();
                                    // Deleting a read-only file fails, so the flag is cleared
                                    // first.
                                    if (file.IsReadOnly)
                                    {
                                        RemoveReadOnlyAttribute(file);
                                    }

                                    file.Delete();
                                }
                            }
                            if (Months < 0)
                            {
                                if (file.CreationTime <= DateTime.Now.AddMonths(Months))
                                {
                                    stoppingToken.ThrowIfCancellationRequested();
                                    if (file.IsReadOnly)
                                    {
                                        RemoveReadOnlyAttribute(file);
                                    }

                                    file.Delete();
                                }
                            }
                            if (Years < 0)
                            {
                                if (file.CreationTime <= DateTime.Now.AddYears(Years))
                                {
                                    stoppingToken.ThrowIfCancellationRequested();
                                    if (file.IsReadOnly)
                                    {
                                        RemoveReadOnlyAttribute(file);
                                    }

                                    file.Delete();
                                }
                            }
                        }
                    }

                    // A folder is removed only when no files or subfolders remain.
                    if (dir.GetFileSystemInfos().Length == 0)
                    {
                        dir.Delete();
                    }
                });

            }
            catch (OperationCanceledException)//TaskCanceled
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reset even after cancellation or an error, so later passes are not blocked.
                isBusy = false;
            }
        }

        private void RemoveReadOnlyAttribute(FileInfo file)
        {
            FileAttributes attributes = file.Attributes;

            // The other attributes are written back unchanged.
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
                file.Attributes = attributes;
            }
        }
        private FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            // Clears only the given bits. For example, ReadOnly | Archive with ReadOnly removed
            // leaves Archive.
            return attributes & ~attributesToRemove;
        }
    }
}
