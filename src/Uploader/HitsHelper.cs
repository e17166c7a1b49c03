/*
 * Turns a JSON report into (category, action, value) records, then turns each record into an event
 * hit. RetreiveAllHits walks fixed sections under UserProfileManagement and makes one record per
 * scalar property. The section name becomes the category and the property name becomes the action.
 * ConvertToHit maps one record onto a GAEvent built from a given configuration. It sends the value
 * as label or value depending on category and action. An instance serves both as a record and as
 * the object that calls these methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using GA;
using GA.Hits;

namespace Uploader
{
    public class HitsHelper
    {
        /// <summary>
        /// ConvertToHit calls Equals on EventCatgory and EventAction, so a null in either makes it
        /// throw NullReferenceException.
        /// </summary>
        public string EventCatgory { get; set; }
        public string EventAction { get; set; }
        public string EventValue { get; set; }

        /// <summary>
        /// Empty strings, not nulls, keep ConvertToHit's Equals calls from throwing for a default
        /// instance.
        /// </summary>
        public HitsHelper()
        {
            EventCatgory = "";
            EventAction = "";
            EventValue = "";
        }

        public HitsHelper(string catogory, string action, string value)
        {
            EventCatgory = catogory;
            EventAction = action;
            EventValue = value;
        }

        /// <summary>
        /// Sections are read in a fixed order. If a section is missing, an indexer returns null and
        /// the next access throws. The catch then returns the records gathered so far. Invalid JSON
        /// yields an empty list, and the result is never null.
        /// </summary>
        public List<HitsHelper> RetreiveAllHits(string data)
        {
            List<HitsHelper> hitsList = new List<HitsHelper>();

            try
            {
                JObject jObject = JObject.Parse(data);

                // OS data report
                foreach (JProperty jProperty in jObject["UserProfileManagement"]["OS"].Children().OfType<JProperty>())
                {
                    // The whole property text is tested, name and value included. This skips
                    // nested objects, which have their own loops, and arrays of objects. It also
                    // skips any scalar whose string contains "{".
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("OS", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                // VDAInformation data report
                foreach (JProperty jProperty in jObject["UserProfileManagement"]["VDAInformation"].Children().OfType<JProperty>())
                {
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("VDAInformation", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                // UPMSettings data report. NOTE: the LogSetting part, and the sub-children parts need individulal processing.
                foreach (JProperty jProperty in jObject["UserProfileManagement"]["UPMSettings"]
                             .Children().OfType<JProperty>())
                {
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("UPMSettings", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                // Nested sections get their own category. A property under UPMSettings.LogSetting
                // is recorded as category "LogSetting", not "UPMSettings".
                foreach (JProperty jProperty in jObject["UserProfileManagement"]["UPMSettings"]["LogSetting"]
                             .Children().OfType<JProperty>())
                {
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("LogSetting", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                foreach (JProperty jProperty in jObject["UserProfileManagement"]["UPMSettings"]["CrossPlatform"]
                             .Children().OfType<JProperty>())
                {
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("CrossPlatform", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                foreach (JProperty jProperty in jObject["UserProfileManagement"]["UPMSettings"]["UpmEnvironmentDefaults"]
                             .Children().OfType<JProperty>())
                {
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("UpmEnvironmentDefaults", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                foreach (JProperty jProperty in jObject["UserProfileManagement"]["UPMSettings"]["JitSupport"]
                             .Children().OfType<JProperty>())
                {
                    if (!jProperty.ToString().Contains("{"))
                    {
                        hitsList.Add(new HitsHelper("JitSupport", jProperty.Name, SettingValue(jProperty.Value)));
                    }
                }

                return hitsList;
            }
            catch (Exception e)
            {
                // The exception is only traced. The list built before the failure is still
                // returned below.
                Trace.WriteLine($"[UpmCeipSender]-RetreiveAllHits, Parse data for Hits failed with exception {e}.");
            }

            return hitsList;
        }

        /// <summary>
        /// A list-type setting is sent as its compact JSON text, because casting an array to
        /// string throws. Every other value is cast to string.
        /// </summary>
        private static string SettingValue(JToken value)
        {
            // A JSON null becomes a null string. ConvertToHit then sets el or ev to null, and that
            // parameter is left out of the request body.
            return value is JArray ? value.ToString(Newtonsoft.Json.Formatting.None) : (string)value;
        }

        /// <summary>
        /// All values come from the data argument, not from this instance. Example: ("UPMSettings",
        /// "UPMVersion", "5") gives el=5, while ("UPMSettings", "SomeFlag", "1") gives ev=1.
        /// </summary>
        public IGaHit ConvertToHit(HitsHelper data, GAConfiguration config)
        {
            GAEvent gaEvent = new GAEvent(config);
            gaEvent.SetParameter(GAParameter.ec, data.EventCatgory);
            gaEvent.SetParameter(GAParameter.ea, data.EventAction);

            // "OS" data, "UPMVersion", "VDAVersion" and "MaxLogSize" go to the Event Label parameter, all the others go to the Event Value parameter.
            if (data.EventCatgory.Equals("OS") ||
                data.EventAction.Equals("VDAVersion") ||
                data.EventAction.Equals("UPMVersion") ||
                data.EventAction.Equals("MaxLogSize"))
                gaEvent.SetParameter(GAParameter.el, data.EventValue);
            else
            gaEvent.SetParameter(GAParameter.ev, data.EventValue);

            // The hit is not validated here. SendData checks IsValid, and ec/ea are only null if
            // the record held nulls.
            return gaEvent;
        }
    }
}
