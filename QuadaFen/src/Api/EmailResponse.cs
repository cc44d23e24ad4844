/*
 * Response wrapper whose payload is a bare code and message pair.
 */
namespace QuadaFen.Api
{
    class EmailResponse : AbstractResponse<EmailResult>
    {
    }

    class EmailResult
    {
        public string code;
        public string message;
    }
}
