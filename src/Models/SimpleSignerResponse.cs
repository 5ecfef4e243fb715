/*
 * Result holder with a process exit code, message texts and a success flag.
 */
namespace TordaBex.Models
{
    public class SimpleSignerResponse
    {
        public int ExitCode { get; set; }
        public string Message { get; set; } = "";
        public string ExceptionMessage { get; set; } = "";
        public bool Succeeded { get; set; }
    }
}
