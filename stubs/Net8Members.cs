// Stand-in for the .NET 8 members that the screens call and .NET Framework 4.8 lacks:
// HttpRequestException.StatusCode and Process.Start(string, IEnumerable<string>).
// They behave as .NET 8's do; as extension members in the program's namespace every form sees them.
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;

namespace FavoriteLinkChecker
{
    public static class Net8Members
    {
        extension(HttpRequestException ex)
        {
            /// <summary>
            /// The status of the response that the exception came from; null when no response arrived. Unlike
            /// .NET 8's, it is null too for the exception of EnsureSuccessStatusCode, which on net48 keeps no status.
            /// </summary>
            public HttpStatusCode? StatusCode => (ex.InnerException as WebException)?.Response is HttpWebResponse response ? response.StatusCode : null;
        }

        extension(Process)
        {
            /// <summary>
            /// Starts fileName with the arguments passed one by one. UseShellExecute stays at net48's
            /// default, as in the Edge and Firefox screens' own ProcessStartInfo: only that route maps a
            /// Windows path such as the Chrome screen's browser under Mono with MONO_IOMAP=all.
            /// </summary>
            public static Process Start(string fileName, IEnumerable<string> arguments)
            {
                ProcessStartInfo info = new(fileName);
                foreach (string argument in arguments)
                {
                    info.ArgumentList.Add(argument);
                }
                return Process.Start(info);
            }
        }
    }
}
