// Stand-in for the game's news web server: an HTTP server on 127.0.0.1 (a free port) serving the files it is given by request path, 404 otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class NewsServer : IDisposable
{
	readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
	readonly Dictionary<string, string> mFiles;

	// The request paths received, in order.
	public readonly List<string> Requests = new List<string>();

	public NewsServer(Dictionary<string, string> files)
	{
		mFiles = files;
		mListener.Start();
		Task.Run(Serve);
	}

	// Scheme, host and port: what WWW_BASE_URL points at.
	public string BaseUrl { get { return "http://127.0.0.1:" + ((IPEndPoint)mListener.LocalEndpoint).Port; } }

	async Task Serve()
	{
		try
		{
			while (true)
			{
				using (TcpClient client = await mListener.AcceptTcpClientAsync())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string[] request = (await reader.ReadLineAsync() ?? "").Split(' ');
					while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
					string path = request.Length > 1 ? request[1] : "";
					lock (Requests) Requests.Add(path);
					string body;
					bool found = mFiles.TryGetValue(path, out body);
					byte[] data = Encoding.UTF8.GetBytes(found ? body : "");
					string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: application/json\r\nContent-Length: "
						+ data.Length + "\r\nConnection: close\r\n\r\n";
					await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
					await stream.WriteAsync(data);
				}
			}
		}
		catch (Exception) { }	// stopped
	}

	public void Dispose() { mListener.Stop(); }
}
