// Stand-in for the game's server: its side of the game's message codec (RpcMessageUtility). The
// client encrypts what it sends under "ENCRYPTION_KEY_PLACEHOLDER" and decrypts answers under "", so
// the server reads with the first key and writes with the second; both sides gzip the game's JSON.
using System;
using FatalFight;
using Newtonsoft.Json.Linq;
using UniversalLib;
using UniversalLib.Messages;

namespace GameServer
{
	public static class RpcCodec
	{
		public const string ClientKey = "ENCRYPTION_KEY_PLACEHOLDER";
		public const string ServerKey = "";

		// Throws when the body was not encrypted under the client's key or holds no message.
		public static RpcMessage Decode(byte[] body)
		{
			byte[] compressed = AesEncryptor.DecryptBytesCS(body, ClientKey);
			byte[] json = UniversalLib.Utils.DecompressGzip(compressed);
			RpcMessage message = Serializer.DeserializeBytes<RpcMessage>(json);
			if (message == null)
			{
				throw new FormatException("The body holds no RpcMessage");
			}
			return message;
		}

		public static byte[] Encode(RpcMessage message)
		{
			byte[] json = Serializer.SerializeToBytes(message);
			json = TypeBoxedValues(json, message);
			return AesEncryptor.EncryptBytesCS(UniversalLib.Utils.CompressGzip(json), ServerKey);
		}

		// JSON carries every whole number in an object slot back as a long, so a callback that unboxes
		// an int (GetAdInterval's) would fail. Such results are written with their type, as
		// {"$type": ..., "$value": ...}, which the game's serializer reads back as that type.
		private static byte[] TypeBoxedValues(byte[] json, RpcMessage message)
		{
			bool any = false;
			foreach (RpcMessage.RpcResponse response in message.RpcResponses)
			{
				any |= NeedsType(response.Result.Arg);
			}
			if (!any)
			{
				return json;
			}

			string text = System.Text.Encoding.Unicode.GetString(json);
			JObject root;
			using (var reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
			{
				root = JObject.Load(reader);
			}
			var responses = (JArray)root["RpcResponses"]["$values"];
			for (int i = 0; i < message.RpcResponses.Count; i++)
			{
				object arg = message.RpcResponses[i].Result.Arg;
				if (NeedsType(arg))
				{
					Type type = arg.GetType();
					var typed = new JObject();
					typed["$type"] = type.FullName + ", " + type.Assembly.GetName().Name;
					typed["$value"] = JToken.FromObject(type.IsEnum ? Convert.ToInt64(arg) : arg);
					responses[i]["Result"]["Arg"] = typed;
				}
			}
			return System.Text.Encoding.Unicode.GetBytes(root.ToString(Newtonsoft.Json.Formatting.None));
		}

		private static bool NeedsType(object arg)
		{
			if (arg == null)
			{
				return false;
			}
			Type type = arg.GetType();
			return (type.IsPrimitive || type.IsEnum) && type != typeof(long) && type != typeof(bool) && type != typeof(double);
		}
	}
}
