/*
 * Receives JSON commands from a WebView2 page, dispatches them by command name, and posts JSON
 * results back to the page as web messages. A SIGNPAD command cancels any running job. It then
 * runs these steps on a thread-pool task: fetch a download URL, download a PDF into a
 * per-attachment folder, run an external signer process on it, fetch an upload URL and upload the
 * signed file, posting an INFO message before each step. One CancellationTokenSource field is
 * shared by the command handler, Close and the settings-change callback, and a flag decides
 * whether a cancellation is reported to the page. Replies made off the UI thread are re-queued
 * through the WPF dispatcher.
 */
using TordaBex.Models;
using TordaBex.Models.Settings;
using Microsoft.Extensions.Options;
using Microsoft.Web.WebView2.Wpf;

using Serilog;
using System.Diagnostics;
using System.IO;
using System.Printing;
using System.Text.Json;
using System.Windows;

namespace TordaBex.Functions
{
    public class HandlePOSShellCommand : IHandlePOSShellCommand
    {
        /// <summary>
        /// Overwritten on every HandleCommand call, so replies, including those of a job already
        /// running, go to the most recently passed WebView.
        /// </summary>
        private WebView2 _webView;
        private readonly IHttpClientFunctions _HttpClientFunctions;
        private ShellSettings _shellSettings;
        /// <summary>
        /// Non-null while a signing job is running or about to start; HandleSignPad's finally
        /// resets it only if it still holds that job's token, so a newer job's source is never
        /// cleared by an older job.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource = null;
        /// <summary>
        /// Decides whether an OperationCanceledException in HandleSignPad posts a failure result:
        /// CANCELPAD sets it true so the page learns of the cancel, while Close, settings changes
        /// and a new SIGNPAD set it false first so the superseded job ends silently.
        /// </summary>
        private bool sendSignPadForCancellationTokenEvent = false;
        /// <summary>
        /// Used both to parse incoming commands and to serialize replies; property matching stays
        /// case-sensitive, so incoming JSON must use camelCase names, and results reach the page as
        /// succeeded, message and so on.
        /// </summary>
        private readonly JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true
        };

        public HandlePOSShellCommand(IHttpClientFunctions httpClientFunctions, IOptionsMonitor<ShellSettings> shellSettingsMonitor)
        {
            _HttpClientFunctions = httpClientFunctions;
            // Takes one snapshot now; the OnChange callback below replaces it whenever the options
            // change.
            _shellSettings = shellSettingsMonitor.CurrentValue;
            shellSettingsMonitor.OnChange(ShellSettingsChanged);
        }
        /// <summary>
        /// Stops a running signing job without posting a cancellation result to the page; does
        /// nothing when no job is active.
        /// </summary>
        public void Close()
        {
            if (cancellationTokenSource != null)
            {
                sendSignPadForCancellationTokenEvent = false;
                // Passing true makes the first exception thrown by a registered callback, such as
                // the process-kill registration in SignPDFBySimpleSigner, propagate out of Cancel
                // to this caller.
                cancellationTokenSource.Cancel(true);
            }
        }
        /// <summary>
        /// Replaces the settings snapshot that later steps read, and cancels any running job with
        /// the flag cleared first, so no failure result is posted for it.
        /// </summary>
        private void ShellSettingsChanged(ShellSettings shellSettings)
        {
            _shellSettings = shellSettings;
            if (cancellationTokenSource != null)
            {
                sendSignPadForCancellationTokenEvent = false;
                cancellationTokenSource.Cancel(true);
            };
        }

        /// <summary>
        /// Parses the command JSON and dispatches on Command. A null parse or an unknown command
        /// throws, and every exception is logged together with the raw data and rethrown to the
        /// caller. SIGNPAD returns before signing starts, because the job runs on a thread-pool
        /// task.
        /// </summary>
        public void HandleCommand(WebView2 webView, string POSShellCommandDData)
        {
            POSShellCommand? posShellCommand;
            try
            {
                // Stored before parsing so that replies from this command and from any running job
                // target this WebView.
                _webView = webView;
                // The JSON literal null yields null and reaches the else branch below; malformed
                // JSON throws JsonException into the outer catch.
                posShellCommand = JsonSerializer.Deserialize<POSShellCommand?>(POSShellCommandDData, jsonSerializerOptions);
                if (posShellCommand != null)
                {
                    Log.Information("Command: " + posShellCommand.Command);
                    switch (posShellCommand.Command)
                    {
                        case "RUNNINGINSHELL":
                            // Replies with a succeeded result and empty data, so the page can
                            // detect that it is hosted in this shell.
                            SendSignPadResponseToTordaBex(true, "", posShellCommand, $"Running in TordaBex Shell", "");
                            break;

                        // Three outcomes: no job gives "Not running"; a job whose token is already
                        // cancelled gives the already-cancelled message; otherwise the flag is set
                        // so the job reports its own cancellation, and the token is cancelled.
                        case "CANCELPAD":
                            var cancel = false;
                            if (cancellationTokenSource != null)
                            {
                                if (!cancellationTokenSource.IsCancellationRequested)
                                {
                                    // Set before Cancel so that the job's
                                    // OperationCanceledException handler sees true and posts a
                                    // failure result to the page.
                                    sendSignPadForCancellationTokenEvent = true;
                                    SendInfoResponseToTordaBex("INFO", $"Canceling signing");
                                    cancel = true;
                                }

                            }
                            else
                            {
                                SendInfoResponseToTordaBex("INFO", $"Not running");
                                break;
                            }

                            if (!cancel)
                            {
                                SendInfoResponseToTordaBex("INFO", $"Allready Cancelled");
                            }
                            else
                            {
                                // The null-conditional covers the field having been cleared by the
                                // job's finally between the check above and this call.
                                cancellationTokenSource?.Cancel(true);
                            }

                            break;

                        case "SIGNPAD":
                            try
                            {
                                // Example: with a job running, the new job waits 500 ms after
                                // cancelling it; with none, only 1 ms.
                                int cancellationTimeout = 1;
                                if (cancellationTokenSource != null)
                                {
                                    // Cleared before cancelling so that the superseded job ends
                                    // without posting a cancellation result.
                                    sendSignPadForCancellationTokenEvent = false;
                                    cancellationTokenSource.Cancel(true);
                                    cancellationTimeout = 500;
                                };

                                // Not awaited, so HandleCommand returns at once; the catch below
                                // only sees failures in scheduling the task, while HandleSignPad
                                // posts its own results.
                                _ = Task.Run(async () =>
                                {
                                    await Task.Delay(cancellationTimeout);
                                    SendInfoResponseToTordaBex("INFO", $"Starting signing");
                                    // The source is created only after the delay; until then a
                                    // CANCELPAD sees either the old cancelled source or null, and
                                    // answers with the already-cancelled message or "Not running".
                                    cancellationTokenSource = new CancellationTokenSource();
                                    var token = cancellationTokenSource!.Token;
                                    // The returned task is not awaited, so this lambda finishes
                                    // once HandleSignPad reaches its first await.
                                    HandleSignPad(posShellCommand, token);
                                });
                            }
                            catch (Exception ex)
                            { 
                                SendSignPadResponseToTordaBex(false, "", posShellCommand, "SIGNPAD", ex.Message);
                            }

                            break;

                        default:
                            // Goes to the outer catch, which logs and rethrows; nothing is posted
                            // to the page for an unknown command.
                            throw new Exception("Unknown Command");
                    }
                }
                else
                {
                    throw new Exception("Invalid POSShellCommand");
                }
            }
            catch (Exception ex)
            {
                Log.Error("HandleCommand Data: " + POSShellCommandDData);
                Log.Error("HandleCommand: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Posts the final result of a command (command name, success flag, data, message,
        /// exception text) as a JSON string. Off the UI thread it re-queues itself on the
        /// dispatcher with the same arguments, so CoreWebView2 is only touched on the UI thread.
        /// Errors are logged, never thrown.
        /// </summary>
        internal void SendSignPadResponseToTordaBex(bool succeeded, string data, POSShellCommand posShellCommand, string message, string exceptionMessage)
        {
            try
            {
                if (Application.Current!.Dispatcher.CheckAccess())
                {
                    var galvevelSignPadResult = new TordaBexSignPadResult
                    {
                        Command = posShellCommand.Command,
                        Succeeded = succeeded,
                        Data = data,
                        Message = message,
                        ExceptionMessage = exceptionMessage
                    };

                    string responseString = JsonSerializer.Serialize<TordaBexSignPadResult>(galvevelSignPadResult, jsonSerializerOptions);
                    // Skips posting when no WebView has been stored yet.
                    _webView?.CoreWebView2.PostWebMessageAsString(responseString);
                    Log.Information("SendResponseToTordaBex: " + responseString);
                }
                else
                {
                    // BeginInvoke queues the call and returns; the message is posted later by the
                    // re-entered call, which logs its own errors.
                    Application.Current!.Dispatcher.BeginInvoke(new SendSigPadResponseToRbAPOSEvent(SendSignPadResponseToTordaBex),
                    succeeded, data, posShellCommand, message, exceptionMessage);
                }
            }
            catch (Exception ex)
            {
                Log.Error("SendSignPadResponseToTordaBex: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same thread handling as SendSignPadResponseToTordaBex, but posts a progress
        /// message that is always marked succeeded and carries no data or exception text; the
        /// command field holds a label such as INFO rather than the original command name.
        /// </summary>
        internal void SendInfoResponseToTordaBex(string command, string message)
        {
            try
            {
                if (Application.Current!.Dispatcher.CheckAccess())
                {
                    var galvevelSignPadResult = new TordaBexSignPadResult
                    {
                        Succeeded = true,
                        Command = command,
                        Message = message
                    };

                    string responseString = JsonSerializer.Serialize<TordaBexSignPadResult>(galvevelSignPadResult, jsonSerializerOptions);
                    _webView?.CoreWebView2.PostWebMessageAsString(responseString);
                    Log.Information("SendResponseToTordaBex: " + responseString);
                }
                else
                {
                    Application.Current!.Dispatcher.BeginInvoke(new SendInfoResponseToRbAPOSEvent(SendInfoResponseToTordaBex),
                    command, message);
                }
            }
            catch (Exception ex)
            {
                Log.Error("SendSignPadResponseToTordaBex: " + ex.Message);
            }
        }
        /// <summary>
        /// Steps in order: download URL, download, sign, upload URL, upload. Each step's failure
        /// posts one result and stops. Cancellation is checked between steps. The finally block
        /// clears the shared token source while it is still this job's, so a later CANCELPAD
        /// reports "Not running" and a newer job keeps its own.
        /// </summary>
        private async Task HandleSignPad(POSShellCommand posShellCommand, CancellationToken token)
        {
            try
            {
                // Marks this job's cancellation as reportable until a Close, settings change or
                // new SIGNPAD clears it again before cancelling.
                sendSignPadForCancellationTokenEvent = true;
                // Trimmed first so that spaces around the setting do not end up in the expanded
                // path or the created folder.
                string downloadFolder = _shellSettings.PDFDownloadFolder.Trim();
                string ExpandedPDFDownloadFolder = Environment.ExpandEnvironmentVariables(downloadFolder);
                if (!Directory.Exists(ExpandedPDFDownloadFolder))
                {
                    Directory.CreateDirectory(ExpandedPDFDownloadFolder);
                }

                // If Data is null it becomes an empty string, on which Deserialize throws, and the
                // general catch posts a failure result; if the payload is the JSON literal null,
                // the if below skips everything and nothing is posted.
                SIGNPDData? signpadData = JsonSerializer.Deserialize<SIGNPDData>(posShellCommand.Data?.ToString() ?? "", jsonSerializerOptions);
                if (signpadData != null)
                {
                    token.ThrowIfCancellationRequested();

                    Log.Information("Data: AttachmentId=" + signpadData.AttachmentId + ", File =" + signpadData.File);
                    string baseDownloadFolder = ExpandedPDFDownloadFolder;
                    // Example: base C:\Pdf and AttachmentId 42 give C:\Pdf\42\, so each attachment
                    // gets its own subfolder.
                    ExpandedPDFDownloadFolder = Path.Combine(ExpandedPDFDownloadFolder, signpadData.AttachmentId + "\\");
                    // An AttachmentId such as ..\other resolves outside the base folder and ends
                    // the job with "Invalid AttachmentId" through the general catch.
                    if (!IsWithinFolder(baseDownloadFolder, ExpandedPDFDownloadFolder))
                    {
                        throw new Exception("Invalid AttachmentId");
                    }
                    if (!Directory.Exists(ExpandedPDFDownloadFolder))
                    {
                        Directory.CreateDirectory(ExpandedPDFDownloadFolder);
                    }

                    token.ThrowIfCancellationRequested();
                    Log.Information("Retrieving download url");
                    SendInfoResponseToTordaBex("INFO", $"Retrieving download url");
                    // The payload's AccessToken is forwarded as the bearer token; the returned
                    // FileName and GCPFileName both start as the requested File name.
                    GCPStorageUrlResponse downloadUrlResponse = await GetDownloadUrl(signpadData.AccessToken, signpadData.AttachmentId, signpadData.File, token);
                    if (!downloadUrlResponse.Succeeded)
                    {
                        SendSignPadResponseToTordaBex(downloadUrlResponse.Succeeded, "", posShellCommand, downloadUrlResponse.Message, downloadUrlResponse.ExceptionMessage);
                        return;
                    }

                    token.ThrowIfCancellationRequested();
                    Log.Information("Downloading PDF to " + ExpandedPDFDownloadFolder + " ");
                    SendInfoResponseToTordaBex("INFO", $"Downloading PDF");
                    // Only the local copy gets a timestamp to the second; example: report.pdf
                    // becomes report-<yyyyMMddTHHmmss>.pdf, while GCPFileName keeps report.pdf.
                    // Two downloads of one file in the same second get the same name.
                    downloadUrlResponse.FileName = Path.GetFileNameWithoutExtension(downloadUrlResponse.FileName)
                        + "-"
                        + DateTime.Now.ToString("yyyyMMddTHHmmss")
                        + Path.GetExtension(downloadUrlResponse.FileName);
                    // Downloads from the URL of the first step into the attachment folder under
                    // the stamped local name.
                    GCPStorageResponse downloadStorageResponse = await DownloadFileFromGCStorage(downloadUrlResponse.Url, ExpandedPDFDownloadFolder,
                        downloadUrlResponse.FileName, downloadUrlResponse.GCPFileName, token);
                    if (!downloadStorageResponse.Succeeded)
                    {
                        SendSignPadResponseToTordaBex(downloadStorageResponse.Succeeded, "", posShellCommand, downloadStorageResponse.Message, downloadStorageResponse.ExceptionMessage);
                        return;
                    }

                    token.ThrowIfCancellationRequested();
                    Log.Information("Signing PDF");
                    SendInfoResponseToTordaBex("INFO", $"Signing PDF");
                    // The upload below reads this same local path, so the signed output has to be
                    // written back to it.
                    SimpleSignerResponse simpleSignerResponse = await SignPDFBySimpleSigner(ExpandedPDFDownloadFolder, downloadUrlResponse.FileName, token);
                    if (!simpleSignerResponse.Succeeded)
                    {
                        SendSignPadResponseToTordaBex(simpleSignerResponse.Succeeded, "", posShellCommand, simpleSignerResponse.Message, simpleSignerResponse.ExceptionMessage);
                        return;
                    }

                    token.ThrowIfCancellationRequested();
                    Log.Information("Retrieving upload url");
                    SendInfoResponseToTordaBex("INFO", $"Retrieving upload url");
                    // The upload URL is requested for the original storage name, not the stamped
                    // local one; the local name is only carried along in the response.
                    GCPStorageUrlResponse uploadUrlResponse = await GetUploadUrl(signpadData.AccessToken, signpadData.AttachmentId, downloadStorageResponse.FileName,
                        downloadStorageResponse.GCPFileName, token);
                    if (!uploadUrlResponse.Succeeded)
                    {
                        SendSignPadResponseToTordaBex(uploadUrlResponse.Succeeded, "", posShellCommand, uploadUrlResponse.Message, uploadUrlResponse.ExceptionMessage);
                        return;
                    }

                    token.ThrowIfCancellationRequested();
                    Log.Information("Uploading signed PDF");
                    SendInfoResponseToTordaBex("INFO", $"Uploading signed PDF");
                    // uploadUrlResponse.FileName carries the stamped local name back, so the file
                    // read is the one just signed.
                    GCPStorageResponse uploadStorageResponse = await UploadFileToGCStorage(uploadUrlResponse.Url, ExpandedPDFDownloadFolder, uploadUrlResponse.FileName, uploadUrlResponse.GCPFileName, token);
                    if (!uploadStorageResponse.Succeeded)
                    {
                        SendSignPadResponseToTordaBex(uploadStorageResponse.Succeeded, "", posShellCommand, uploadStorageResponse.Message, uploadStorageResponse.ExceptionMessage);
                        return;
                    }

                    token.ThrowIfCancellationRequested();
                    Log.Information("PDF is signed");
                    SendInfoResponseToTordaBex("INFO", $"Uploading signed PDF completed");
                    // On success Data carries the storage file name; every failure branch above
                    // posts empty Data.
                    SendSignPadResponseToTordaBex(uploadStorageResponse.Succeeded, uploadStorageResponse.GCPFileName, posShellCommand, "PDF is signed", "");
                }
            }
            catch (OperationCanceledException ex)
            {
                // True when the cancel came from CANCELPAD; Close, settings changes and a new
                // SIGNPAD clear it so that those cancellations stay silent.
                if (sendSignPadForCancellationTokenEvent == true)
                {
                    SendSignPadResponseToTordaBex(false, "", posShellCommand, ex.Message, "");
                }

                throw;
            }
            catch (Exception ex)
            {
                // Posts both the short message and the full exception text, including the stack
                // trace, before rethrowing.
                SendSignPadResponseToTordaBex(false, "", posShellCommand, ex.Message, ex.ToString());
                throw;
            }
            finally
            {
                if (cancellationTokenSource?.Token == token)
                {
                    cancellationTokenSource?.Dispose();
                    cancellationTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Normalises both paths with GetFullPath and a trailing separator, then runs a
        /// case-insensitive prefix test. The separator stops a sibling such as C:\Pdf2\ from
        /// matching base C:\Pdf\, and the base folder itself counts as within.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            if (!Path.EndsInDirectorySeparator(fullPath))
            {
                fullPath += Path.DirectorySeparatorChar;
            }
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This method and the next three forward their arguments unchanged to the injected HTTP
        /// helper and return its response.
        /// </summary>
        internal async Task<GCPStorageUrlResponse> GetDownloadUrl(string accessToken, string attachmentId, string fileName, CancellationToken token)
        {
            return await _HttpClientFunctions.GetDownloadUrl(accessToken, attachmentId, fileName, token);
        }

        internal async Task<GCPStorageResponse> DownloadFileFromGCStorage(string url, string downloadFolder, string fileName, string GCPFileName, CancellationToken token)
        {
            return await _HttpClientFunctions.DownloadFileFromGCStorage(url, downloadFolder, fileName, GCPFileName, token);
        }

        internal async Task<GCPStorageUrlResponse> GetUploadUrl(string accessToken, string attachmentId, string fileName, string GCPFileName, CancellationToken token)
        {
            return await _HttpClientFunctions.GetUploadUrl(accessToken, attachmentId, fileName, GCPFileName, token);
        }

        internal async Task<GCPStorageResponse> UploadFileToGCStorage(string url, string downloadFolder, string fileName, string GCPFileName, CancellationToken token)
        {
            return await _HttpClientFunctions.UploadFileToGCStorage(url, downloadFolder, fileName, GCPFileName, token);
        }

        /// <summary>
        /// Starts the configured signer with the quoted PDF path followed by the configured
        /// arguments, blocks until it exits and maps the exit code to a message; only 0 counts as
        /// success. Cancellation kills the process and surfaces as OperationCanceledException,
        /// which the filter lets through; any other exception becomes a failed response.
        /// </summary>
        internal async Task<SimpleSignerResponse> SignPDFBySimpleSigner(string downloadFolder, string fileName, CancellationToken token)
        {
            SimpleSignerResponse simpleSignerResponse = new SimpleSignerResponse();
            try
            {
                // Makes the method yield before the blocking WaitForExit below.
                await Task.Delay(10);

                var processPath = Environment.ExpandEnvironmentVariables(_shellSettings.SimpleSignerProgramPath);
                // Example: folder C:\Pdf\42\, file a.pdf and arguments /x give "C:\Pdf\42\a.pdf"
                // /x; the quotes keep paths with spaces as one argument.
                var arguments = "\"" + Path.Combine(downloadFolder, fileName) + "\" " + _shellSettings.SimpleSignerArguments;
                Log.Information("SimpleSigner: " + processPath + " " + arguments);

                using var process = new Process
                {
                    StartInfo =
                    {
                        FileName = processPath,
                        Arguments = arguments
                    }
                };

                process.Start();
                // Registered after Start, so Kill always targets a started process; if the token
                // is already cancelled, the callback runs immediately on registration.
                using var registration = token.Register(() => process.Kill());

                process.WaitForExit();
                // After a kill the exit code is not mapped; cancellation is thrown instead.
                token.ThrowIfCancellationRequested();

                int exitCode = process.ExitCode;
                if (exitCode == 0)
                {
                    simpleSignerResponse.Succeeded = true;
                    simpleSignerResponse.ExitCode = exitCode;
                    simpleSignerResponse.Message = GetSimpleSignerExitCodeMessage(exitCode);
                }
                else
                {
                    simpleSignerResponse.Succeeded = false;
                    simpleSignerResponse.ExitCode = exitCode;
                    simpleSignerResponse.Message = $"Error: {exitCode}, Message: {GetSimpleSignerExitCodeMessage(exitCode)}";
                }

                return simpleSignerResponse;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                simpleSignerResponse.Succeeded = false;
                // ExitCode 0 here does not mean success: Succeeded is false and Message holds the
                // exception text.
                simpleSignerResponse.ExitCode = 0;
                simpleSignerResponse.Message = ex.Message;
                return simpleSignerResponse;
            }
        }


        /// <summary>
        /// Maps signer exit codes to the texts below; any code not listed gives "Unknown", and 1
        /// and 2 give the same timeout text.
        /// </summary>
        public string GetSimpleSignerExitCodeMessage(int exitCode)
        {
            string message = "";
            switch (exitCode)
            {
                case -300:
                    message = "SimpleSigner,eSignatureOffice,WebSign,SecureSign is already running";
                    break;
                case 2:
                    message = "TCP / IP Connection Timeout";
                    break;
                case 1:
                    message = "TCP/IP Connection Timeout";
                    break;
                case 0:
                    message = "Successfull";
                    break;
                case -1:
                    message = "Abort with Cancel button (inside SimpleSigner or on the device)";
                    break;
                case -2:
                    message = "Error occured, no info about cause.";
                    break;
                case -3:
                    message = "Error while embedding the signature into the PDF";
                    break;
                case -4:
                    message = "Timeserver access error (NOT IMPLEMENTED YET.SHOULD NEVER OCCURE)";
                    break;
                case -5:
                    message = "Unhandled application crash (Exception) occured";
                    break;
                case -6:
                    message = "Timeout occured by the timeout set by Timeout- variable";
                    break;
                case -7:
                    message = "User exits the application by using the X on the GUI";
                    break;
                case -8:
                    message = "Error saving file. Possible reasons are permission issues or readonly file attribute (one of the optional parameter)";
                    break;
                case -12:
                    message = "Temp file hash is incorrect";
                    break;
                case -20:
                    message = "Document is not loaded. not existing or not accessible";
                    break;
                case -21:
                    message = "Document erroneous (biodata string or container defect)";
                    break;
                case -22:
                    message = "Document is sealed oder hash is encrypted with unknown key";
                    break;
                case -26:
                    message = "The signatureimage is wrong (max 5 pixel signature or max 50 biodata frames embedded)";
                    break;
                case -28:
                    message = "Failure in imagestream from pad";
                    break;
                case -29:
                    message = "Signature field is too small, height and width need to be higher than 20";
                    break;
                case -30:
                    message = "Image could not be saved";
                    break;
                default:
                    message = "Unknown";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Delegate types matching the two send methods, used to re-queue them through
        /// Dispatcher.BeginInvoke with their arguments.
        /// </summary>
        private delegate void SendSigPadResponseToRbAPOSEvent(bool succeeded, string data, POSShellCommand posShellCommand, string message, string exceptionMessage);
        private delegate void SendInfoResponseToRbAPOSEvent(string command, string message);
    }
}
