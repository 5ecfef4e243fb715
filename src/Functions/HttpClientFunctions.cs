/*
 * Performs the HTTP side of the signing job with clients from IHttpClientFactory. Two
 * bearer-authenticated GET calls to a configured API return a download or an upload URL as a JSON
 * string. A GET streams a file from such a URL to disk, and a PUT streams a local PDF to one. Each
 * method reports failure in its response object rather than throwing, with a status code name or
 * exception text as the message, but lets OperationCanceledException escape to the caller's
 * cancellation handling. The API base URL is read from a settings snapshot that OnChange replaces.
 */
using TordaBex.Models;
using TordaBex.Models.Settings;
using Microsoft.Extensions.Options;
using System.IO;
using System.Net.Http.Headers;
using System.Text.Json;

namespace TordaBex.Functions
{
    public class HttpClientFunctions : IHttpClientFunctions
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private ShellSettings _shellSettings;

        public HttpClientFunctions(IHttpClientFactory httpClientFactory, IOptionsMonitor<ShellSettings> shellSettingsMonitor)
        {
            _httpClientFactory = httpClientFactory;
            _shellSettings = shellSettingsMonitor.CurrentValue;
            shellSettingsMonitor.OnChange(ShellSettingsChanged);
        }
        private void ShellSettingsChanged(ShellSettings shellSettings)
        {
            _shellSettings = shellSettings;
        }

        /// <summary>
        /// Both query values go through Uri.EscapeDataString, so a file name "a b.pdf" is sent as
        /// a%20b.pdf.
        /// </summary>
        public async Task<GCPStorageUrlResponse> GetDownloadUrl(string accessToken, string attachmentsId, string fileName, CancellationToken token)
        {
            GCPStorageUrlResponse _GCPStorageUrlResponse = new GCPStorageUrlResponse();
            try
            {
                var url = $"{_shellSettings.APIMUrl}/AttachmentsFrontend/Attachments/Attachments/GetDownloadUrl?AttachmentsId={Uri.EscapeDataString(attachmentsId)}&File={Uri.EscapeDataString(fileName)}";
                var httpClient = _httpClientFactory.CreateClient();
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Add("Accept", "application/json");
                request.Headers.Add("Authorization", "Bearer " + accessToken);
                var response = await httpClient.SendAsync(request, token);
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON string literal, so deserializing strips its quotes and
                    // escapes. A JSON null gives an empty Url while Succeeded stays true. An empty
                    // body, which Get_Respons also returns on read errors, makes Deserialize
                    // throw, and the catch below turns that into a failure.
                    var stringResponse = JsonSerializer.Deserialize<string?>(Get_Respons(response).Result) ?? "";
                    _GCPStorageUrlResponse.Succeeded = true;
                    _GCPStorageUrlResponse.Url = stringResponse;
                    _GCPStorageUrlResponse.AttachmentId = attachmentsId;
                    _GCPStorageUrlResponse.FileName = fileName;
                    // At this first step the storage name equals the requested file name; the
                    // caller later changes FileName and keeps GCPFileName.
                    _GCPStorageUrlResponse.GCPFileName = fileName;
                }
                else
                {
                    // Message is the status code's enum name, for example Unauthorized for 401.
                    var message = response.StatusCode.ToString();
                    _GCPStorageUrlResponse.Succeeded = false;
                    _GCPStorageUrlResponse.AttachmentId = attachmentsId;
                    _GCPStorageUrlResponse.FileName = fileName;
                    _GCPStorageUrlResponse.GCPFileName = fileName;
                    _GCPStorageUrlResponse.Message = message;
                }
                return _GCPStorageUrlResponse;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _GCPStorageUrlResponse.Succeeded = false;
                _GCPStorageUrlResponse.AttachmentId = attachmentsId;
                _GCPStorageUrlResponse.FileName = fileName;
                _GCPStorageUrlResponse.GCPFileName = fileName;
                _GCPStorageUrlResponse.Message = "Exception";
                _GCPStorageUrlResponse.ExceptionMessage = ex.Message;
                return _GCPStorageUrlResponse;
            }
        }

        /// <summary>
        /// Works like GetDownloadUrl but asks for an upload URL keyed by GCPFileName; fileName is
        /// only echoed back so the caller keeps the stamped local name.
        /// </summary>
        public async Task<GCPStorageUrlResponse> GetUploadUrl(string accessToken, string attachmentsId, string fileName, string GCPFileName, CancellationToken token)
        {
            GCPStorageUrlResponse _GCPStorageUrlResponse = new GCPStorageUrlResponse();
            try
            {
                var url = $"{_shellSettings.APIMUrl}/AttachmentsFrontend/Attachments/Attachments/GetUploadUrl?AttachmentsId={Uri.EscapeDataString(attachmentsId)}&File={Uri.EscapeDataString(GCPFileName)}";
                var httpClient = _httpClientFactory.CreateClient();
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Add("Accept", "application/json");
                request.Headers.Add("Authorization", "Bearer " + accessToken);
                var response = await httpClient.SendAsync(request, token);
                if (response.IsSuccessStatusCode)
                {
                    var stringResponse = JsonSerializer.Deserialize<string?>(Get_Respons(response).Result) ?? "";
                    _GCPStorageUrlResponse.Succeeded = true;
                    _GCPStorageUrlResponse.Url = stringResponse;
                    _GCPStorageUrlResponse.AttachmentId = attachmentsId;
                    _GCPStorageUrlResponse.FileName = fileName;
                    _GCPStorageUrlResponse.GCPFileName = GCPFileName;
                }
                else
                {
                    var message = response.StatusCode.ToString();
                    _GCPStorageUrlResponse.Succeeded = false;
                    _GCPStorageUrlResponse.AttachmentId = attachmentsId;
                    _GCPStorageUrlResponse.FileName = fileName;
                    _GCPStorageUrlResponse.GCPFileName = GCPFileName;
                    _GCPStorageUrlResponse.Message = message;
                }
                return _GCPStorageUrlResponse;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _GCPStorageUrlResponse.Succeeded = false;
                _GCPStorageUrlResponse.AttachmentId = attachmentsId;
                _GCPStorageUrlResponse.FileName = fileName;
                _GCPStorageUrlResponse.GCPFileName = GCPFileName;
                _GCPStorageUrlResponse.Message = "Exception";
                _GCPStorageUrlResponse.ExceptionMessage = ex.Message;
                return _GCPStorageUrlResponse;
            }
        }

        /// <summary>
        /// Clears a read-only flag on an existing target first, because FileMode.Create below
        /// cannot open a read-only file; the body is then streamed straight to disk.
        /// </summary>
        public async Task<GCPStorageResponse> DownloadFileFromGCStorage(string downloadUrl, string downloadFolder, string downloadFileName, string GCPFileName, CancellationToken token)
        {
            GCPStorageResponse _GCPStorageResponse = new GCPStorageResponse();
            try
            {
                var httpClient = _httpClientFactory.CreateClient();
                var downloadPath = Path.Combine(downloadFolder, downloadFileName);
                if (File.Exists(downloadPath))
                {
                    FileAttributes attributes = File.GetAttributes(downloadPath);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
                        File.SetAttributes(downloadPath, attributes);
                    }
                }

                // GetStreamAsync throws on a non-success status, so HTTP errors reach the catch as
                // exception text instead of a status name.
                using var s = await httpClient.GetStreamAsync(downloadUrl, token);
                // FileMode.Create truncates an existing file of the same name, so a repeated
                // download overwrites it.
                using var fs = new FileStream(downloadPath, FileMode.Create);
                await s.CopyToAsync(fs, token);
                _GCPStorageResponse.Succeeded = true;
                _GCPStorageResponse.Folder = downloadFolder;
                _GCPStorageResponse.FileName = downloadFileName;
                _GCPStorageResponse.GCPFileName = GCPFileName;
                return _GCPStorageResponse;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _GCPStorageResponse.Succeeded = false;
                _GCPStorageResponse.Folder = downloadFolder;
                _GCPStorageResponse.FileName = downloadFileName;
                _GCPStorageResponse.GCPFileName = GCPFileName;
                _GCPStorageResponse.Message = ex.Message;
                _GCPStorageResponse.ExceptionMessage = ex.ToString();
                return _GCPStorageResponse;
            }
        }

        /// <summary>
        /// Sends the local file as the PUT body with content type application/pdf; unlike the URL
        /// requests, no Authorization header is added here.
        /// </summary>
        public async Task<GCPStorageResponse> UploadFileToGCStorage(string uploadUrl, string downloadFolder, string downloadFileName, string GCPFileName, CancellationToken token)
        {
            GCPStorageResponse _GCPStorageResponse = new GCPStorageResponse();
            try
            {
                var httpClient = _httpClientFactory.CreateClient();
                var uploadPath = Path.Combine(downloadFolder, downloadFileName);
                using var request = new HttpRequestMessage(HttpMethod.Put, uploadUrl);
                using FileStream fileStream = File.OpenRead(uploadPath);
                request.Content = new StreamContent(fileStream);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf"); ;
                // The file stream stays open until the response arrives, because StreamContent
                // reads it during SendAsync.
                using var response = await httpClient.SendAsync(request, token);
                if (response.IsSuccessStatusCode)
                {
                    _GCPStorageResponse.Succeeded = true;
                    _GCPStorageResponse.Folder = downloadFolder;
                    _GCPStorageResponse.FileName = downloadFileName;
                    _GCPStorageResponse.GCPFileName = GCPFileName;
                }
                else
                {
                    // A non-success status gives its enum name as Message with no exception text.
                    var message = response.StatusCode.ToString();
                    _GCPStorageResponse.Succeeded = false;
                    _GCPStorageResponse.Message = message;
                    _GCPStorageResponse.Folder = downloadFolder;
                    _GCPStorageResponse.FileName = downloadFileName;
                    _GCPStorageResponse.GCPFileName = GCPFileName;
                }
                return _GCPStorageResponse;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _GCPStorageResponse.Succeeded = false;
                _GCPStorageResponse.Folder = downloadFolder;
                _GCPStorageResponse.FileName = downloadFileName;
                _GCPStorageResponse.GCPFileName = GCPFileName;
                _GCPStorageResponse.Message = "Exception";
                _GCPStorageResponse.ExceptionMessage = ex.Message;
                return _GCPStorageResponse;
            }
        }

        /// <summary>
        /// Returns an empty string for a null response or any read error, so callers never get an
        /// exception from reading the body.
        /// </summary>
        private async Task<string> Get_Respons(HttpResponseMessage response)
        {
            try
            {
                if (response == null)
                {
                    return "";
                }
                else
                {
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Clears only the given flags with AND NOT; example: ReadOnly|Archive with ReadOnly
        /// removed leaves Archive.
        /// </summary>
        private FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }
    }
}
