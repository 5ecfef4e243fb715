/*
 * Contract for a cleanup routine that is given a cancellation token for stopping.
 */
namespace TordaBex.Functions
{
    public interface ICleanUp
    {
        void RunAsync(CancellationToken stoppingToken);
    }
}
