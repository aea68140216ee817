/*
 * Outcome holder with IsValid, Message and NeedAuthentication, which the parameterless constructor
 * leaves at false, null and false. Result<T> adds Data and its own Fail, so callers get the
 * generic type back.
 */
namespace Dalririo.Licencas.Dto
{
    public class Result
    {
        public Result() { }

        public Result(bool isValid, string message = null, bool needAuthentication = false)
        {
            IsValid = isValid;
            Message = message;
            NeedAuthentication = needAuthentication;
        }

        public bool IsValid { get; set; }

        public bool NeedAuthentication { get; set; }

        public string Message { get; set; }

        public static Result Fail(string message)
        {
            return new Result
            {
                IsValid = false,
                Message = message,
            };
        }
    }

    /// <summary>
    /// Result carrying the view model the server returned in Data.
    /// </summary>
    public class Result<T> : Result
    {
        public T Data { get; set; }

        /// <summary>
        /// Static and hidden with new, so Result&lt;T&gt;.Fail must be named explicitly to get the
        /// generic type, and Data stays default(T).
        /// </summary>
        public new static Result<T> Fail(string message)
        {
            return new Result<T>
            {
                IsValid = false,
                Message = message,
            };
        }
    }
}
