// Stand-in for the GameSparks game server and client, which can't be had. The server's data is the JSON file that
// GAMESPARKS_BACKEND names, GS.Available while it exists: "properties" holds property sets by short code, "events"
// the scriptData each event key answers; a short code or event key that it lacks answers with errors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Core
{
	public static class GS
	{
		private static string Backend => Environment.GetEnvironmentVariable ("GAMESPARKS_BACKEND") ?? string.Empty;

		public static bool Available => File.Exists (Backend);

		internal static GSData Find (string _Section, string _Key) => Available ? new GSData (JsonDocument.Parse (File.ReadAllText (Backend)).RootElement).GetGSData (_Section)?.GetGSData (_Key) : null;
	}

	public class GSData
	{
		public Dictionary<string, object> BaseData = new Dictionary<string, object> ();

		internal GSData (JsonElement _Json)
		{
			// JSON arrays and nulls both become null values here, so list data in the backend file
			// cannot be read back through this stub.
			foreach (JsonProperty Pair in _Json.EnumerateObject ())
				BaseData[Pair.Name] = Pair.Value.ValueKind switch {
					JsonValueKind.Object => new GSData (Pair.Value),
					JsonValueKind.String => Pair.Value.GetString (),
					JsonValueKind.Number => Pair.Value.GetDouble (),
					JsonValueKind.True or JsonValueKind.False => Pair.Value.GetBoolean (),
					_ => null
				};
		}

		public bool ContainsKey (string _Key) => BaseData.ContainsKey (_Key);

		public int? GetInt (string _Key) => BaseData.GetValueOrDefault (_Key) is double Value ? (int)Value : null;

		public bool? GetBoolean (string _Key) => BaseData.GetValueOrDefault (_Key) as bool?;

		public string GetString (string _Key) => BaseData.GetValueOrDefault (_Key) as string;

		public GSData GetGSData (string _Key) => BaseData.GetValueOrDefault (_Key) as GSData;
	}
}

namespace GameSparks.Api.Responses
{
	public class GetPropertyResponse
	{
		public GSData Property;
		public bool HasErrors => Property == null;
	}

	public class LogEventResponse
	{
		public GSData ScriptData;
		public bool HasErrors => ScriptData == null;
	}

	public class AuthenticationResponse
	{
		public bool HasErrors;
	}
}

namespace GameSparks.Api.Requests
{
	public class GetPropertyRequest
	{
		private string m_ShortCode;

		public GetPropertyRequest SetPropertyShortCode (string _ShortCode)
		{
			m_ShortCode = _ShortCode;
			return this;
		}

		/// <summary>
		/// The callback runs before Send returns, whereas the GameSparks client calls it later,
		/// after the server replies; the same holds for the other requests here.
		/// </summary>
		public void Send (Action<GetPropertyResponse> _Callback) => _Callback (new GetPropertyResponse { Property = GS.Find ("properties", m_ShortCode) });
	}

	public class LogEventRequest
	{
		private string m_EventKey;
		private string m_Attributes = string.Empty;

		public LogEventRequest SetEventKey (string _EventKey)
		{
			m_EventKey = _EventKey;
			return this;
		}

		public LogEventRequest SetEventAttribute (string _Name, string _Value)
		{
			m_Attributes += " " + _Name + "=" + _Value;
			return this;
		}

		public void Send (Action<LogEventResponse> _Callback)
		{
			Console.WriteLine ("LogEventRequest " + m_EventKey + m_Attributes);
			_Callback (new LogEventResponse { ScriptData = GS.Find ("events", m_EventKey) });
		}
	}

	// Device authentication succeeds while the server is there; Facebook connect needs a token as well.
	public class DeviceAuthenticationRequest
	{
		protected string m_AccessToken = "device";

		public void Send (Action<AuthenticationResponse> _Callback)
		{
			Console.WriteLine (GetType ().Name);
			_Callback (new AuthenticationResponse { HasErrors = !GS.Available || string.IsNullOrEmpty (m_AccessToken) });
		}
	}

	public class FacebookConnectRequest : DeviceAuthenticationRequest
	{
		public FacebookConnectRequest SetAccessToken (string _AccessToken)
		{
			m_AccessToken = _AccessToken;
			return this;
		}
	}
}
