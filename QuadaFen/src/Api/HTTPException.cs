/*
 * Exception that carries an HTTP status code with its message. Only the constructor taking a
 * status and a description is public, so outside callers must supply both. The private
 * constructors leave the code at its default value of 0.
 */
using System;
using System.Net;

namespace QuadaFen.Api
{
    public class HTTPException : Exception
    {
        //    -> 状态码
        private HttpStatusCode httpStatusCode;

        //    -> 暴露的属性
        public HttpStatusCode StatusCode
        {
            get { return httpStatusCode; }
        }

        public HTTPException(HttpStatusCode statusCode, String description)
            : base(description)
        {
            httpStatusCode = statusCode;
        }

        //无参构造函数    
        private HTTPException() { }

        private HTTPException(String message)
            : base(message)
        { }
        private HTTPException(String message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
