namespace EduUtils
{
    /// <summary>
    /// What the running game has reported to the shell.
    /// </summary>
    public static class MainGameInfo
    {
        /// <summary>
        /// How a game ended: BAD = 0 (lost), GOOD = 1 (won).
        /// </summary>
        public enum OutcomeType
        {
            BAD = 0,
            GOOD = 1
        }

        /// <summary>
        /// The outcome of the last die call, null until a game has ended.
        /// </summary>
        public static OutcomeType? outcome;
    }
}
