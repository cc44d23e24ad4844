/*
 * Exception for a reset user login; only its parameterless constructor is public, so outside code
 * gets the fixed message.
 */
using System;

namespace QuadaFen.Api
{
    /// <summary>
    /// 账号重置异常
    /// </summary>
    public class ResetException : Exception
    {
        public ResetException() : base("The user login is reset.")
        {
        }




        private ResetException(string message) : base(message)
        {
        }

        private ResetException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
