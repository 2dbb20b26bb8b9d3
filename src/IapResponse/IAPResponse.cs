/*
 * Serializable response types: Status holds a code and message, and Response holds API version,
 * identifier, method and a Result, each printable as labeled lines.
 */
using System;

namespace IapResponse
{
    [Serializable]
    public class Status
    {
        public string code;
        public string message;

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("[Status]\n");
            sb.Append("code: " + this.code + "\n");
            sb.Append("message: " + this.message + "\n");

            return sb.ToString();
        }
    }

    [Serializable]
    public class Response
    {
        public string api_version;
        public string identifier;
        public string method;
        public Result result;

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("[Response]\n");
            sb.Append("api_version: " + api_version + "\n");
            sb.Append("identifier: " + identifier + "\n");
            sb.Append("method: " + method + "\n");

            // The result block is appended after a blank line only when a result is present, so a
            // null result prints just the header fields.
            if (result != null)
            {
                sb.Append("\n" + result.ToString());
            }

            return sb.ToString();
        }
    }
}
