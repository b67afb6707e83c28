// Stand-in for the game's server: an HttpListener at GameConstants.APIURL that keeps the JSON body
// of each POST to APIURL + "Post" and answers 200; any other request gets 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string postPath;
    public readonly List<string> Received = new();

    public GameServer(string url)
    {
        postPath = new Uri(url + "Post").AbsolutePath;
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            // Ends with an exception once the listener is closed.
            var context = await listener.GetContextAsync();
            context.Response.StatusCode = 404;
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == postPath)
            {
                var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                lock (Received)
                {
                    Received.Add(body);
                }
                context.Response.StatusCode = 200;
            }
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
