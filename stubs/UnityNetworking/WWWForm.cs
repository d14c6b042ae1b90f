/*
 * Stand-in for Unity's UnityEngine.WWWForm: text fields and binary parts made into a real request
 * body, urlencoded when it holds only text fields and multipart/form-data otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps fields in the order they were added; the body is urlencoded until AddBinaryData is
    /// called, then multipart with a boundary fixed for each form, and headers and data are built
    /// again on every read.
    /// </summary>
    public class WWWForm
    {
        readonly List<(string Name, byte[] Value, string FileName, string MimeType)> fields =
            new List<(string, byte[], string, string)>();
        readonly string boundary = "standin" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) =>
            fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                if (!multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f =>
                        Uri.EscapeDataString(f.Name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)))));
                var body = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    Write("--" + boundary + "\r\nContent-Type: " + f.MimeType + "\r\nContent-Disposition: form-data; name=\"" + f.Name + "\"");
                    Write((f.FileName == null ? "" : "; filename=\"" + f.FileName + "\"") + "\r\n\r\n");
                    body.Write(f.Value, 0, f.Value.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
