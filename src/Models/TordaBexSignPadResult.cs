/*
 * Result holder with a command, data text, message texts and a success flag.
 */
namespace TordaBex.Models
{
    public class TordaBexSignPadResult
    {
        public string Command { get; set; } = "";
        public string Data { get; set; } = "";
        public string Message { get; set; } = "";
        public string ExceptionMessage { get; set; } = "";
        public bool Succeeded { get; set; }
    }
}
