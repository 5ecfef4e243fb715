/*
 * Result holder with folder and file names, message texts that default to empty strings, and a
 * success flag.
 */
namespace TordaBex.Models
{
    public class GCPStorageResponse
    {
        public string Folder { get; set; } = "";
        public string FileName { get; set; } = "";
        public string GCPFileName { get; set; } = "";

        public string Message { get; set; } = "";
        public string ExceptionMessage { get; set; } = "";
        public bool Succeeded { get; set; }
    }
}
