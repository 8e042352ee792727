using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace prirotra.Tools {
    public static class Net {
        /// <summary>
        /// Any failure, including a timeout or a bad status code, is swallowed and reported as
        /// false with html set to null. The default timeout here is shorter than in GetWebResponse.
        /// </summary>
        public static bool TryGetWebResponse(string url, out string html, int timoutMs=500) {
            try {
                html = GetWebResponse(url, timoutMs);
                return true;
            } catch(Exception ex) {
                html = null;
                return false;
            }
        }
        /// <summary>
        /// Timeout is in milliseconds and covers the wait for the response. An exceeded timeout or
        /// an error status throws a WebException to the caller.
        /// </summary>
        public static string GetWebResponse(string url, int timoutMs=1800) {
            // Make a web request to the url
            WebRequest request = WebRequest.Create(url);

            // Prevent for waiting too long for a response from the server
            request.Timeout = timoutMs;

            // Get the response from the server
            HttpWebResponse response = (HttpWebResponse) request.GetResponse();

            // Get a "stream" (series of text characters) of the reponse
            Stream data = response.GetResponseStream();

            // Turn the stream of data into something we can easily work with
            StreamReader reader = new StreamReader(data);

            // Read all the text the server returned
            string responseFromServer = reader.ReadToEnd();

            // Close it all up so we don't incurr any memory leaks
            reader.Close();
            // Closing happens in reverse order of opening. If ReadToEnd throws, these lines are
            // skipped.
            data.Close();
            response.Close();

            // Return the servers content to the user
            return responseFromServer;
        }

        public static IPAddress GetExternalIP(int timoutMs=1800) {
            try {
                IPAddress ip;
                // The whole response body must parse as an address. Surrounding text or a trailing
                // newline makes TryParse fail.
                if(!IPAddress.TryParse(GetWebResponse("http://ip-lookup.example/whatsmyip.php", timoutMs), out ip))
                   throw new Exception("Invalid IP from server");

                return ip;
            } catch(Exception ex) {

                // Every failure, network or parse, is rethrown as one generic exception. The inner
                // exception is not attached.
                throw new Exception("Error recieving external IP adress.");
            }
        }
    }
}
