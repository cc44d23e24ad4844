namespace QuadaFen.Api
{
    /// <summary>
    /// Envelope of a REST answer: the payload under "result", whether the call succeeded, and on a
    /// refused call the server's error. Public fields; the JSON keys match these names as written.
    /// </summary>
    public abstract class AbstractResponse<T>
    {
        public T result;
        public bool success;
        public DCPError error;
    }

    /// <summary>
    /// Error the server gives for a refused call; code is one of Consts.DcpErrorCode.
    /// </summary>
    public class DCPError
    {
        public int code;
        public string message;
    }
}
