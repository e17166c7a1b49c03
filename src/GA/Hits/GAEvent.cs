namespace GA.Hits
{
    /// <summary>
    /// Implementation of Event Hit. For mor information, see : https://developers.google.com/analytics/devguides/collection/protocol/v1/reference#event
    /// https://developers.google.com/analytics/devguides/collection/protocol/v1/parameters#eservice
    /// </summary>
    public class GAEvent : GABasicHit
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public GAEvent(GAConfiguration config) : base(config)
        {
            // ec and ea are preset to null, so IsValid fails until the caller sets both of them.
            SetParameter(GAParameter.t, "event");
            SetParameter(GAParameter.ec, null);
            SetParameter(GAParameter.ea, null);
        }
    }
}
