using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

// A small HTTP server on 127.0.0.1 for the downloads; while it runs it is also the proxy for
// every request, so the code's own URLs are asked for unchanged and reach it.
sealed class WebHost : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly IWebProxy before = HttpClient.DefaultProxy;
	public readonly Dictionary<string, string> files = new Dictionary<string, string>();
	public readonly List<string> asked = new List<string>();
	int answered;
	public readonly string url;

	public WebHost()
	{
		listener.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
		HttpClient.DefaultProxy = new WebProxy(url);
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Answer(client));
		}
	}

	void Answer(TcpClient client)
	{
		using (client)
		{
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string target = reader.ReadLine().Split(' ')[1];
			while (reader.ReadLine() is string header && header.Length > 0) { }
			string path = target.StartsWith("http") ? new Uri(target).AbsolutePath : target;
			string body;
			bool found;
			lock (files)
			{
				asked.Add(path);
				found = files.TryGetValue(path, out body);
			}
			byte[] data = found ? Encoding.Latin1.GetBytes(body) : new byte[0];
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(data, 0, data.Length);
		}
		Interlocked.Increment(ref answered);
	}

	public int Asked(string path) { lock (files) return asked.FindAll(p => p == path).Count; }

	// Runs frames until the server has answered and the answer has had time to arrive.
	public void Settle()
	{
		RunUntil(() => answered > 0);
		Stopwatch watch = Stopwatch.StartNew();
		RunUntil(() => watch.ElapsedMilliseconds > 300);
	}

	// Runs frames while the downloads are under way, for up to ten seconds of wall-clock time.
	public static void RunUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < 10)
		{
			Engine.Step();
			Thread.Sleep(2);
		}
	}

	public void Dispose()
	{
		listener.Stop();
		HttpClient.DefaultProxy = before;
	}
}
