using System;
using System.Net.Http;
using System.Text;
using UnityEngine;
namespace RentaLia.BI.Endpoints
{
	// Posts one metrics record (a JSON object) to its address; the record is accepted when the server answers 2xx.
	public class HTTPMetricsEndpoint
	{
		public const int TIMEOUT_MILLISECONDS = 3000;

		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(TIMEOUT_MILLISECONDS) };
		// A server on this machine is reached directly, whatever proxy the environment names.
		private static readonly HttpClient localClient = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromMilliseconds(TIMEOUT_MILLISECONDS) };

		private readonly Uri address;

		public HTTPMetricsEndpoint(string url)
		{
			Uri parsed;
			if (Uri.TryCreate(url, UriKind.Absolute, out parsed) && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps))
			{
				address = parsed;
			}
			else
			{
				Debug.LogWarning("Metrics endpoint is not an http(s) address, nothing will be sent: " + url);
			}
			Url = url;
		}

		public string Url { get; private set; }

		// Blocks until the server answers or the timeout passes; false when the record was not accepted.
		public bool Send(string record)
		{
			if (address == null)
			{
				return false;
			}
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, address))
				{
					request.Content = new StringContent(record, Encoding.UTF8, "application/json");
					using (HttpResponseMessage response = (address.IsLoopback ? localClient : client).Send(request))
					{
						return response.IsSuccessStatusCode;
					}
				}
			}
			catch (HttpRequestException)
			{
				return false;
			}
			catch (OperationCanceledException)
			{
				return false;
			}
		}
	}
}
