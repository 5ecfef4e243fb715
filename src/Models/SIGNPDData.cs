/*
 * Holds three strings: an access token, an attachment id and a file value.
 */
namespace TordaBex.Models
{
    public class SIGNPDData
    {
        public string AccessToken { get; set; } = "";
        public string AttachmentId { get; set; } = "";
        public string File { get; set; } = "";
    }
}
