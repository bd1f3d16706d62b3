/*
 * Exception that keeps a request's response code beside its error message. StatusCode can be
 * changed only within this assembly.
 */
using System;

namespace ALVERIX.SolvaZo.Core
{
    public class NetworkException : Exception
    {
        public long StatusCode { get; internal set; }

        public NetworkException(string message, long statusCode) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
