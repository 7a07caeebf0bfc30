namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    /// <summary>
    /// Header names shared by client and server; both sides must use the same strings.
    /// </summary>
    public static class HttpHeaderNames
    {
        /// <summary>
        /// Header used to separate responses in a batch request.
        /// </summary>
        public const string BatchingCorrelation = "Content-ID";

        /// <summary>
        /// Header used to define if a batch is sequential.
        /// </summary>
        public const string SequentialBatch = "X-Sequential-Batch";

        /// <summary>
        /// Tells the HttpMessageSerializerHandler if we shold use JsonStream.
        /// </summary>
        public const string TransferMode = "X-Transfer-Mode";

        /// <summary>
        /// Header that specifies the SolutionSpace to which a token belongs
        /// </summary>
        public const string SolutionSpace = "X-Welmelin-SolutionSpace";

        /// <summary>
        /// Header that specifies the id of the tenant that should be used.
        /// </summary>
        public const string TenantId = "X-Tenant-Id";

        /// <summary>
        /// Header that specifies the id of the account that should be used.
        /// </summary>
        public const string AccountId = "X-Account-Id";

        /// <summary>
        /// Header that specifies whether to send response in human-readable JSON format
        /// </summary>
        public const string TextBased = "X-AppBuilder-TextBased";

        /// <summary>
        /// Standard header telling a client how long to wait before retrying.
        /// </summary>
        public const string RetryAfter = "Retry-After";
    }
}
