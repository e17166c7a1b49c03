/*
 * Base class for a single hit. It keeps a parameter dictionary that starts as a copy of the
 * configuration's shared parameters. Subclasses and callers add or overwrite entries before the
 * hit is sent. Validation and the URL-encoded body are computed from the current dictionary each
 * time they are read.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace GA.Hits
{
    public abstract class GABasicHit : IGaHit
    {
        private Dictionary<GAParameter, object> parameters = new Dictionary<GAParameter, object>();

        public GABasicHit(GAConfiguration config)
        {
            // The entries are copied into this hit's own dictionary, so later SetParameter calls
            // do not change the configuration's dictionary or other hits.
            foreach (KeyValuePair<GAParameter, object> parameter in config.GetBasicGAParameterList())
            {
                parameters.Add(parameter.Key, parameter.Value);
            }
        }
        public string ParameterURLPath
        {
            get
            {
                return GetParametersURLPath();
            }
        }

        public bool IsValid
        {
            get
            {
                return IsValidHit();
            }
        }

        public void SetParameter(GAParameter parameter, object value)
        {
            // A null value keeps the key. The key then counts for validation and is skipped when
            // the body is built.
            parameters[parameter] = value;
        }

        public void SetParameters(Dictionary<GAParameter, object> batchParameters)
        {
            foreach(KeyValuePair<GAParameter,object> pair in batchParameters)
            {
                parameters[pair.Key] = pair.Value;
            }
        }

        public void DeleteParametr(GAParameter parameter)
        {
            // The hit type t cannot be removed. Removing any other key takes it out of validation
            // as well.
            if(parameter != GAParameter.t)
                parameters.Remove(parameter);
        }

        private string GetParametersURLPath()
        {
            // Builds a string such as "&v=1&t=event". The leading "&" stays, because TrimEnd only
            // trims the end. A parameter whose value is null is left out.
            return parameters.Where(x => x.Value != null).Aggregate("", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value.ToString()))).TrimEnd('&');  
        }

        /// <summary>
        /// Only keys that are present are checked. If ec was removed with DeleteParametr, the hit
        /// still passes, while an ec set to null fails it.
        /// </summary>
        private bool IsValidHit()
        {
            return !parameters.Where(x => x.Key.IsRequired()).Any(x => x.Value == null);
        }
    }
}
