// Stand-in for the two quote services (quotes and charts) that the currency converter calls.
// Port: first argument, else QUOTE_SERVER_PORT, else 8089. Runs until killed.
namespace QuoteServer;

internal static class Program
{
    private static void Main(string[] args)
    {
        string? setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("QUOTE_SERVER_PORT");
        int port = string.IsNullOrEmpty(setting) ? 8089 : int.Parse(setting);
        var server = new Server();
        port = server.Start(port);
        Console.WriteLine($"Quote server listening on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }
}
