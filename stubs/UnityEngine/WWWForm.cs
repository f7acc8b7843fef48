// Stand-in for Unity's UnityEngine.WWWForm: form fields for a POST. With binary data the body is
// multipart/form-data, else application/x-www-form-urlencoded, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private const string Boundary = "WWWFormBoundary7e3c9a51d04b46f2";

		private class Field
		{
			public string Name;
			public byte[] Data;
			public string FileName;
			public string MimeType;
		}

		private readonly List<Field> _fields = new List<Field>();

		private bool IsMultipart
		{
			get { return _fields.Any(f => f.FileName != null); }
		}

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new Field { Name = fieldName, Data = Encoding.UTF8.GetBytes(value ?? "") });
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			_fields.Add(new Field
			{
				Name = fieldName,
				Data = contents ?? new byte[0],
				FileName = fileName ?? fieldName + ".dat",
				MimeType = mimeType ?? "application/octet-stream"
			});
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", IsMultipart ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				if (!IsMultipart)
				{
					return Encoding.ASCII.GetBytes(string.Join("&", _fields.Select(f =>
						Uri.EscapeDataString(f.Name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.Data)))));
				}
				using (var body = new MemoryStream())
				{
					foreach (var f in _fields)
					{
						var part = new StringBuilder();
						part.Append("--").Append(Boundary).Append("\r\n");
						part.Append("Content-Disposition: form-data; name=\"").Append(f.Name).Append('"');
						if (f.FileName != null)
						{
							part.Append("; filename=\"").Append(f.FileName).Append('"');
						}
						part.Append("\r\n");
						part.Append("Content-Type: ").Append(f.MimeType ?? "text/plain; charset=utf-8").Append("\r\n\r\n");
						var head = Encoding.UTF8.GetBytes(part.ToString());
						body.Write(head, 0, head.Length);
						body.Write(f.Data, 0, f.Data.Length);
						body.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
					}
					var end = Encoding.ASCII.GetBytes("--" + Boundary + "--\r\n");
					body.Write(end, 0, end.Length);
					return body.ToArray();
				}
			}
		}
	}
}
