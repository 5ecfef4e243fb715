/*
 * Contract for the four HTTP operations of the signing job: fetching download and upload URLs with
 * a bearer access token, and downloading or uploading a file through such a URL. Each takes a
 * cancellation token, and the results carry success flags, file names and messages.
 */
using TordaBex.Models;

namespace TordaBex.Functions
{
    public interface IHttpClientFunctions
    {
        public Task<GCPStorageUrlResponse> GetDownloadUrl(string accessToken, string attachmentsId, string fileName, CancellationToken token);
        public Task<GCPStorageUrlResponse> GetUploadUrl(string accessToken, string attachmentsId, string fileName, string GCPFileName, CancellationToken token);
        public Task<GCPStorageResponse> DownloadFileFromGCStorage(string downloadUrl, string downloadFolder, string downloadFileName, string GCPFileName, CancellationToken token);
        public Task<GCPStorageResponse> UploadFileToGCStorage(string uploadUrl, string downloadFolder, string downloadFileName, string GCPFileName, CancellationToken token);
    }
}
