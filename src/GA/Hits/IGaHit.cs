using System.Collections.Generic;

namespace GA.Hits
{
    /// <summary>
    /// Interface model of GA.
    /// </summary>
    public interface IGaHit
    {
        /// <summary>
        /// Parameter URL path.
        /// </summary>
        string ParameterURLPath { get; }

        /// <summary>
        /// The validation status. 
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Set GA Parameter.
        /// </summary>
        void SetParameter(GAParameter parameter, object value);

        /// <summary>
        /// Set the Parameters in bundle.
        /// </summary>
        void SetParameters(Dictionary<GAParameter, object> batchParameters);

        /// <summary>
        /// Delete a GA parameter.
        /// </summary>
        void DeleteParametr(GAParameter parameter);
    }
}
