namespace NordaVio
{
    /// <summary>
    /// Shared enum holder.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// Record navigation directions; the numbers are the values clients send.
        /// </summary>
        public enum NavigationType
        {
            Current = 0,
            First = 1,
            Prior = 2,
            Next = 3,
            Last = 4
        }

        /// <summary>
        /// Sign-in outcomes; zero is success.
        /// </summary>
        public enum SignInResult
        {
            Success = 0,
            Failed = 1,
            NotAllowed = 2
        }
    }
}
