// Stand-in for UCSS (Unity Client-Server Services): UCSS.HTTP.GetUTF8String over HttpClient, answers on the frame thread.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Ucss
{
	public delegate void EventHandlerHTTPString(string text, string transactionId);
	public delegate void EventHandlerServiceError(string error, string transactionId);
	public delegate void EventHandlerServiceTimeOut(string transactionId);

	public class UCSS : MonoBehaviour
	{
		private static readonly HTTPProtocol http = new HTTPProtocol();
		public static HTTPProtocol HTTP { get { return http; } }
	}

	public class HTTPProtocol : MonoBehaviour
	{
		private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		// Returns the transaction id; exactly one callback runs later on the frame thread (Host.Post).
		public string GetUTF8String(string url, EventHandlerHTTPString stringCallback, EventHandlerServiceError onError, EventHandlerServiceTimeOut onTimeOut, int timeOut)
		{
			string id = Guid.NewGuid().ToString("N");
			if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				Host.Post(() => onError?.Invoke("bad url: " + url, id));
				return id;
			}
			Task.Run(async () =>
			{
				using (var cts = new CancellationTokenSource(timeOut > 0 ? TimeSpan.FromSeconds(timeOut) : Timeout.InfiniteTimeSpan))
				{
					try
					{
						using (HttpResponseMessage r = await client.GetAsync(uri, cts.Token))
						{
							if (!r.IsSuccessStatusCode)
							{
								string status = ((int)r.StatusCode).ToString();
								Host.Post(() => onError?.Invoke(status, id));
								return;
							}
							string text = Encoding.UTF8.GetString(await r.Content.ReadAsByteArrayAsync(cts.Token));
							Host.Post(() => stringCallback?.Invoke(text, id));
						}
					}
					catch (OperationCanceledException) when (cts.IsCancellationRequested)
					{
						Host.Post(() => onTimeOut?.Invoke(id));
					}
					catch (Exception e)
					{
						Host.Post(() => onError?.Invoke(e.Message, id));
					}
				}
			});
			return id;
		}
	}
}
