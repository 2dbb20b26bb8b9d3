/*
 * Serializable error payload with a request id, code and message; ToString renders each field on
 * its own labeled line under an [Error] header.
 */
using System;

namespace IapError
{
    [Serializable]
    public class Error
    {
        public string requestId;
        public string errorCode;
        public string errorMessage;


        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("[Error]\n");
            sb.Append("requestId: " + this.requestId + "\n");
            sb.Append("errorCode: " + this.errorCode + "\n");
            sb.Append("errorMessage: " + this.errorMessage + "\n");

            return sb.ToString();
        }
    }
}
