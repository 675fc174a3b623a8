// Stand-in for the Mottasil SMS gateway: answers POST {URL}/api/v1/message as the client expects, and prints
// each accepted message in place of delivering it.
using System.Net;
using System.Text.Json;

MottasilGateway.Gateway.Start(args[0], args[1], Console.Out);
Console.WriteLine($"Listening on {args[0]}");
await Task.Delay(Timeout.Infinite);

namespace MottasilGateway
{
    public static class Gateway
    {
        private record Message(string Text, string To, string RefId);

        public static HttpListener Start(string url, string apiKey, TextWriter output)
        {
            var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var path = new Uri(url).AbsolutePath.TrimEnd('/') + "/api/v1/message";
            var listener = new HttpListener();
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
            listener.Start();
            var lastId = 0;
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var (request, response) = (context.Request, context.Response);
                    if (request.HttpMethod != "POST" || request.Url.AbsolutePath != path)
                        response.StatusCode = 404;
                    else if (request.Headers["X-API-KEY"] != apiKey)
                        response.StatusCode = 401;
                    else
                    {
                        var message = await JsonSerializer.DeserializeAsync<Message>(request.InputStream, json);
                        var empty = new Dictionary<string, string> { ["text"] = message.Text, ["to"] = message.To, ["refId"] = message.RefId }
                            .Where(m => string.IsNullOrEmpty(m.Value)).Select(m => m.Key).ToArray();
                        object answer;
                        if (empty.Length > 0)
                            answer = new { Error = new { Code = "InvalidRequest", Message = "The message is not valid.",
                                ValidationErrors = empty.Select(m => new { Message = m + " is required.", Members = new[] { m } }) } };
                        else
                        {
                            answer = new { Id = ++lastId, message.RefId };
                            output.WriteLine($"id:{lastId} refId:{message.RefId} to:{message.To} text:{message.Text}");
                        }
                        response.ContentType = "application/json";
                        await JsonSerializer.SerializeAsync(response.OutputStream, answer, json);
                    }
                    response.Close();
                }
            });
            return listener;
        }
    }
}
