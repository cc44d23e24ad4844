namespace QuadaFen.Consts
{
    /// <summary>
    /// Values are implicit: Prod 0, QA 1, Dev 2. Inserting a member in the middle renumbers the
    /// ones after it.
    /// </summary>
    public enum DCPEnv
    {
        /// <summary>
        /// enum Prod = 0
        /// </summary>
        Prod,

        /// <summary>
        /// enum QA = 1
        /// </summary>
        QA,

        /// <summary>
        /// enum Dev = 2
        /// </summary>
        Dev
    }
}
