// Stand-in for the organisation's activation service: answers POST {base}validation/ActivateClient
// on 127.0.0.1 by looking the activation code up in a codes file (code and MobileUrl, one a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Ascent.ActivationServer
{
    public class ActivationService : IDisposable
    {
        const string ActivatePath = "/api/validation/ActivateClient";

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, string> mobileUrls;
        readonly TextWriter log;

        public ActivationService(int port, string codesPath, TextWriter log)
        {
            mobileUrls = File.ReadAllLines(codesPath)
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length == 2)
                .ToDictionary(fields => fields[0], fields => fields[1]);
            this.log = log;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            BaseUri = $"http://127.0.0.1:{port}/api/";
        }

        public string BaseUri { get; }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    Answer(context);
                }
            });
        }

        void Answer(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            log.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {body}");
            log.Flush();

            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != ActivatePath)
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                response.Close();
                return;
            }
            string code;
            try
            {
                using (JsonDocument request = JsonDocument.Parse(body))
                {
                    code = request.RootElement.GetProperty("ActivationCode").GetString();
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException)
            {
                response.StatusCode = (int)HttpStatusCode.BadRequest;
                response.Close();
                return;
            }
            object answer = code != null && mobileUrls.TryGetValue(code, out string mobileUrl)
                ? new { Status = "SUC", MobileUrl = mobileUrl }
                : (object)new { Status = "INV", InvalidationReason = $"The activation code {code} is not known." };
            byte[] json = JsonSerializer.SerializeToUtf8Bytes(answer);
            response.ContentType = "application/json";
            response.Close(json, false);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
