namespace GA.Hits
{
    /// <summary>
    /// Implementation of Transaction Hit. For more information, see: https://developers.google.com/analytics/devguides/collection/protocol/v1/reference#transaction
    /// https://developers.google.com/analytics/devguides/collection/protocol/v1/parameters#eservice
    /// </summary>
    class GATransaction : GABasicHit
    {
        /// <summary>
        /// The Constructor.
        /// </summary>
        public GATransaction(GAConfiguration config) : base(config)
        {
            // ti is preset so that the required Transaction ID is never null, even if the caller
            // never supplies one.
            SetParameter(GAParameter.t, "transaction");
            SetParameter(GAParameter.ti, "transaction");
        }
    }
}
