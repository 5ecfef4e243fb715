/*
 * Tests HttpClientFunctions against an in-process HttpMessageHandler that plays both the
 * attachments API and the storage, so no network is used. ShellServices routes the default
 * HttpClient to that handler, and each test resolves IHttpClientFunctions from those services. The
 * tests cover a download-and-upload round trip, names with spaces and URL-reserved characters,
 * failures returned in the result, and cancellation.
 */
using System.Net;
using System.Text;
using TordaBex.Functions;
using TordaBex.Models.Settings;

namespace TordaBex.Tests
{
    public class HttpClientFunctionsTests
    {
        /// <summary>
        /// The handler treats URLs with this prefix as API calls: the APIMUrl given by Shell
        /// followed by the API path. Any other URL is treated as storage.
        /// </summary>
        private const string APIM = "http://apim.test/prod/AttachmentsFrontend/Attachments/Attachments/";

        /// <summary>
        /// The attachments API and its storage as the test's own handler: the API answers a JSON
        /// string with the storage URL, the storage serves Stored and keeps what is PUT.
        /// </summary>
        private sealed class StorageHandler : HttpMessageHandler
        {
            /// <summary>
            /// Keeps every request in arrival order, so tests can check the URLs and headers sent.
            /// </summary>
            public List<HttpRequestMessage> Requests { get; } = new();
            /// <summary>
            /// The bytes a storage GET returns; a PUT replaces them.
            /// </summary>
            public byte[] Stored = Encoding.ASCII.GetBytes("%PDF-1.4 unsigned");
            public string? StoredType;
            /// <summary>
            /// ApiStatus and ApiBody let a test change the API's answer. A null ApiBody gives a
            /// JSON string with the storage URL built from the query's AttachmentsId and File.
            /// </summary>
            public HttpStatusCode ApiStatus = HttpStatusCode.OK;
            public string? ApiBody;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // A cancelled token throws here, before the request is recorded.
                cancellationToken.ThrowIfCancellationRequested();
                Requests.Add(request);
                var url = request.RequestUri!.ToString();
                if (url.StartsWith(APIM))
                {
                    // ParseQueryString decodes the values, so the storage URL carries the names
                    // decoded, e.g. "att 1" rather than "att%201".
                    var query = System.Web.HttpUtility.ParseQueryString(request.RequestUri.Query);
                    return new HttpResponseMessage(ApiStatus)
                    {
                        Content = new StringContent(ApiBody ?? $"\"http://storage.test/{query["AttachmentsId"]}/{query["File"]}\"")
                    };
                }
                // Any non-API PUT is an upload, and its body and media type are kept for the
                // asserts.
                if (request.Method == HttpMethod.Put)
                {
                    Stored = await request.Content!.ReadAsByteArrayAsync(cancellationToken);
                    StoredType = request.Content.Headers.ContentType?.MediaType;
                    return new HttpResponseMessage(HttpStatusCode.OK);
                }
                // Any other request is a storage download and returns Stored.
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(Stored) };
            }
        }

        /// <summary>
        /// APIMUrl has no trailing slash, and APIM shows the API path joined after it.
        /// </summary>
        private static ShellServices Shell(StorageHandler handler) =>
            new ShellServices(new ShellSettings { APIMUrl = "http://apim.test/prod" }, handler);

        [Fact]
        public async Task SignPadStorageRoundTripDownloadsAndUploadsThePdf()
        {
            var handler = new StorageHandler();
            using var shell = Shell(handler);
            var functions = shell.Get<IHttpClientFunctions>();
            var folder = Directory.CreateDirectory(Path.Combine(shell.Folder, "att-1")).FullName;
            // Kept before the round trip because the upload replaces handler.Stored.
            var downloaded = handler.Stored;

            // The names as HandleSignPad passes them: a local name with a timestamp, the storage name.
            var downloadUrl = await functions.GetDownloadUrl("tok", "att-1", "a.pdf", CancellationToken.None);
            Assert.True(downloadUrl.Succeeded);
            Assert.Equal("http://storage.test/att-1/a.pdf", downloadUrl.Url);
            // The PDF is saved under the timestamped local name, while the storage name from the
            // URL result is carried on to the upload.
            var download = await functions.DownloadFileFromGCStorage(downloadUrl.Url, folder, "a-20261213T101500.pdf", downloadUrl.GCPFileName, CancellationToken.None);
            Assert.True(download.Succeeded);
            var localFile = Path.Combine(folder, "a-20261213T101500.pdf");
            Assert.Equal(downloaded, File.ReadAllBytes(localFile));

            // Changes the local file so the uploaded bytes differ from the downloaded ones.
            File.AppendAllText(localFile, " signed");
            var uploadUrl = await functions.GetUploadUrl("tok", "att-1", download.FileName, download.GCPFileName, CancellationToken.None);
            Assert.True(uploadUrl.Succeeded);
            var upload = await functions.UploadFileToGCStorage(uploadUrl.Url, folder, uploadUrl.FileName, uploadUrl.GCPFileName, CancellationToken.None);

            Assert.True(upload.Succeeded);
            // The storage name stays a.pdf even though the local file has a timestamped name.
            Assert.Equal("a.pdf", upload.GCPFileName);
            Assert.Equal(File.ReadAllBytes(localFile), handler.Stored);
            // The upload has let go of the local file.
            using (new FileStream(localFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            Assert.Equal("application/pdf", handler.StoredType);
            // Expects exactly four requests in this order: API for the download URL, storage GET,
            // API for the upload URL, storage PUT. The storage calls use the URL the API returned,
            // unchanged.
            Assert.Equal(new[]
            {
                APIM + "GetDownloadUrl?AttachmentsId=att-1&File=a.pdf",
                "http://storage.test/att-1/a.pdf",
                APIM + "GetUploadUrl?AttachmentsId=att-1&File=a.pdf",
                "http://storage.test/att-1/a.pdf",
            }, handler.Requests.Select(r => r.RequestUri!.ToString()));
            // Only API calls must carry the bearer token; storage requests are not checked for it.
            Assert.All(handler.Requests.Where(r => r.RequestUri!.ToString().StartsWith(APIM)),
                r => Assert.Equal("Bearer tok", r.Headers.Authorization?.ToString()));
        }

        [Fact]
        public async Task NamesReachTheApiWhole()
        {
            using var shell = Shell(new StorageHandler());
            var functions = shell.Get<IHttpClientFunctions>();

            // Names with a space, & and # must reach the API as whole values. Unescaped, & would
            // split the File value and # would cut off the query; the handler decodes them back.
            var downloadUrl = await functions.GetDownloadUrl("tok", "att 1", "a b&c#1.pdf", CancellationToken.None);
            var uploadUrl = await functions.GetUploadUrl("tok", "att 1", "a-1.pdf", "a b&c#1.pdf", CancellationToken.None);

            Assert.Equal("http://storage.test/att 1/a b&c#1.pdf", downloadUrl.Url);
            Assert.Equal("http://storage.test/att 1/a b&c#1.pdf", uploadUrl.Url);
        }

        [Fact]
        public async Task UrlFailuresComeBackInTheResult()
        {
            // The API answers 404 until ApiStatus is reset.
            var handler = new StorageHandler { ApiStatus = HttpStatusCode.NotFound };
            using var shell = Shell(handler);
            var functions = shell.Get<IHttpClientFunctions>();

            var notFound = await functions.GetDownloadUrl("tok", "att-1", "a.pdf", CancellationToken.None);
            Assert.False(notFound.Succeeded);
            // The result's Message holds the status code's name.
            Assert.Equal("NotFound", notFound.Message);

            handler.ApiStatus = HttpStatusCode.OK;
            // A JSON object instead of a JSON string cannot be read as the URL. That failure comes
            // back in the result with Message "Exception" rather than being thrown.
            handler.ApiBody = "{\"url\": \"http://storage.test/att-1/a.pdf\"}";
            var notAString = await functions.GetUploadUrl("tok", "att-1", "a-1.pdf", "a.pdf", CancellationToken.None);
            Assert.False(notAString.Succeeded);
            Assert.Equal("Exception", notAString.Message);
        }

        [Fact]
        public async Task CancellationThrowsInsteadOfReturningAResult()
        {
            using var shell = Shell(new StorageHandler());

            // Unlike the other failures, cancellation is not folded into the result.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
                shell.Get<IHttpClientFunctions>().GetDownloadUrl("tok", "att-1", "a.pdf", new CancellationToken(true)));
        }
    }
}
