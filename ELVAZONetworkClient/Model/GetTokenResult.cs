/*
 * Outcome of a token request: success flag, token and message.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class GetTokenResult
    {
        public bool Success { get; set; }
        public string Token { get; set; }
        public string Message { get; set; }
    }
}
