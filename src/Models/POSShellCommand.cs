/*
 * Pairs a command string with an optional payload of any type.
 */
namespace TordaBex.Models
{
    public class POSShellCommand
    {
        public string Command { get; set; } = "";
        public object? Data { get; set; }
    }
}
