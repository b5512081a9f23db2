// Stand-in for the BrasaBex analytics server, which can't be had here: an HTTP server on 127.0.0.1 that takes
// each POSTed body, writes it as one line to its output when it is an event (JSON with t, u, a and e) and
// answers "ok"; anything else gets an error status.
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class Collector
{
	public static HttpListener Start(int port, TextWriter output)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				try
				{
					Handle(listener.GetContext(), output);
				}
				catch (HttpListenerException)
				{
				}
			}
		});
		return listener;
	}

	private static void Handle(HttpListenerContext context, TextWriter output)
	{
		JObject anEvent = null;
		try
		{
			anEvent = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
		}
		catch (JsonException)
		{
		}
		bool isEvent = anEvent != null && new[] { "t", "u", "a", "e" }.All(key => anEvent[key] != null && anEvent[key].Type != JTokenType.Null);
		if (isEvent)
		{
			lock (output)
			{
				output.WriteLine(anEvent.ToString(Formatting.None));
				output.Flush();
			}
		}
		context.Response.StatusCode = isEvent ? 200 : 400;
		byte[] answer = Encoding.UTF8.GetBytes(isEvent ? "ok" : "not an event");
		context.Response.OutputStream.Write(answer, 0, answer.Length);
		context.Response.Close();
	}
}
