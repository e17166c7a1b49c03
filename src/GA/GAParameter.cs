using System;

namespace GA
{
    /// <summary>
    /// Enumeration of available Google Analytics paramters.
    /// The whole list can be found in url: https://developers.google.com/analytics/devguides/collection/protocol/v1/parameters
    /// </summary>
    public enum GAParameter
    {        
        /// <summary>
        /// Version
        /// </summary>
        [GAParameterInfo(Description = "Version", IsRequired = true)]
        v,

        /// <summary>
        /// Hit Type
        /// </summary>
        [GAParameterInfo(Description = "Hit type", IsRequired = true)]
        t,

        /// <summary>
        /// Tracking ID
        /// </summary>
        [GAParameterInfo(Description = "Tracking ID", IsRequired = true)]
        tid,

        /// <summary>
        /// Client ID
        /// </summary>
        [GAParameterInfo(Description = "Client ID", IsRequired = true)]
        cid,

        /// <summary>
        /// User ID
        /// </summary>
        [GAParameterInfo(Description = "User ID", IsRequired = false)]
        uid,

        /// <summary>
        /// Event Category
        /// </summary>
        [GAParameterInfo(Description = "Event Category", IsRequired = true)]
        ec,

        /// <summary>
        /// Event Action
        /// </summary>
        [GAParameterInfo(Description = "Event Action", IsRequired = true)]
        ea,

        /// <summary>
        /// Event Label
        /// </summary>
        [GAParameterInfo(Description = "Event Label", IsRequired = false)]
        el,

        /// <summary>
        /// Event Value
        /// </summary>
        [GAParameterInfo(Description = "Event Value", IsRequired = false)]
        ev,

        /// <summary>
        /// Transaction ID
        /// </summary>
        [GAParameterInfo(Description = "Transaction ID", IsRequired = true)]
        ti,

        /// <summary>
        /// Transaction Affiliation
        /// </summary>
        [GAParameterInfo(Description = "Transaction affiliation", IsRequired = false)]
        ta,

        /// <summary>
        /// Transaction Revenue
        /// </summary>
        [GAParameterInfo(Description = "Transaction revenue", IsRequired = false)]
        tr,

        /// <summary>
        /// Transaction Shipping value
        /// </summary>
        [GAParameterInfo(Description = "Transaction shipping", IsRequired = false)]
        ts,

        /// <summary>
        /// Transaction Tax value
        /// </summary>
        [GAParameterInfo(Description = "Transaction tax", IsRequired = false)]
        tt,

        /// <summary>
        /// Currency code.
        /// </summary>
        [GAParameterInfo(Description = "Currency code", IsRequired = false)]
        cu,
    }

    /// <summary>
    /// GA Parameter Info
    /// </summary>
    public class GAParameterInfo : Attribute
    {
        /// <summary>
        /// Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Is the attribute is required or not.
        /// </summary>
        public bool IsRequired { get; set; }
    }
}
