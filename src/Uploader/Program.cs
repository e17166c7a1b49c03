using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Linq;
using GA;
using Newtonsoft.Json.Linq;

namespace Uploader
{
    class Program
    {
        /// <summary>
        /// Exit codes follow Win32 error numbers: 0 means success, 1 means a parse failure or no
        /// data, and 2, 5 and 135 are returned for the cases below. A failure to send a single hit
        /// does not change the result.
        /// </summary>
        static int Main(string[] args)
        {
            Trace.WriteLine("[UpmCeipSender]-Main, Starting...");

            int nRet = 0;

            // Create the event - which will be signaled by UPM engine when CEIP log file is been successfully created.
            EventWaitHandle ceipEvent = null;

            try
            {
                // Read the log file path from args.
                if (1 != args.Length)
                {
                    Trace.WriteLine($"[UpmCeipSender]-Main, Incorrect parameter number: {args.Length}");
                    return 135; // ERROR_BAD_ARGUMENTS
                }
                string jsonFilePath = args[0];
                Trace.WriteLine($"[UpmCeipSender]-Main, The CEIP log file path is: {jsonFilePath}");

                if (!File.Exists(jsonFilePath))
                {
                    Trace.WriteLine($"[UpmCeipSender]-Main, The CEIP log file path is doesn't exist, return.");
                    return 2; // ERROR_FILE_NOT_FOUND
                }

                // The named event must already exist, because this process only opens it and never
                // creates it. If it is missing, no upload happens.
                try
                {
                    // Open existing sent event opened by UPM service is not signaled
                    ceipEvent = EventWaitHandle.OpenExisting(CEIP_Constants.sCeipSendEventName);
                }
                catch (WaitHandleCannotBeOpenedException waitHandleCannotBeOpenedException)
                {
                    // UPM service do not have the CEIP log right.
                    Trace.WriteLine($"[UpmCeipSender]-Main, Named event [{CEIP_Constants.sCeipSendEventName}] not exist, exception[{waitHandleCannotBeOpenedException.ToString()}].");
                    return 2; // ERROR_FILE_NOT_FOUND
                }
                catch (UnauthorizedAccessException unauthorizedAccessException)
                {
                    Trace.WriteLine($"[UpmCeipSender]-Main, Open named event [{CEIP_Constants.sCeipSendEventName}] failed with error [{unauthorizedAccessException.Message}].");
                    return 5; // ERROR_ACCESS_DENIED
                }


                // Check if UPM service signals the event.
                if (!ceipEvent.WaitOne(2))
                {
                    Trace.WriteLine($"[UpmCeipSender]-Main, Named event [{CEIP_Constants.sCeipSendEventName}] is not signaled, exist without do any task.");
                    return 5; // ERROR_ACCESS_DENIED
                }

                // Open the log file and process it.
                using (StreamReader streamReader = new StreamReader(jsonFilePath, System.Text.Encoding.Unicode))
                {
                    string jsonText = streamReader.ReadToEnd();

                    // Parse the Json text.
                    GAController gaController = null;

                    try
                    {
                        // Prepare the GA tracker
                        JObject jo = JObject.Parse(jsonText);
                        // The UID from the file becomes the client id. If UID is missing, the cast
                        // yields null, and every hit then fails IsValid because cid is required.
                        gaController = new GAController("1", CEIP_Constants.sTrackingID, (string)jo["UserProfileManagement"]["UID"], Environment.GetEnvironmentVariable("CEIP_COLLECTION_URL") ?? CEIP_Constants.sCollectionURL, "");
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine($"[UpmCeipSender]-Main, Parse jsonText failed with exception {e}.");
                        nRet = 1;
                        return nRet;
                    }

                    // Read the log, and send them to Google Analytics system.
                    HitsHelper hitsHelper = new HitsHelper();
                    
                    // Retreive all hits data.
                    List<HitsHelper> hitsList = hitsHelper.RetreiveAllHits(jsonText);
                    // Each hit is sent on its own, so one failed send is logged and the remaining
                    // hits are still attempted.
                    if (hitsList != null && hitsList.Count() > 0)
                    {
                        foreach (HitsHelper tempData in hitsList)
                        {
                            try
                            {
                                // The hit sending is done per catagory currently, each category contains multiple actions, with one values.
                                gaController.SendData(hitsHelper.ConvertToHit(tempData, gaController.Config));
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine($"[UpmCeipSender]-Main, SendData  failed with exception {e}.catagory: {tempData.EventCatgory}, action: {tempData.EventAction}, value: {tempData.EventValue}");
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine($"[UpmCeipSender]-Main, no valid data in Hits list");
                        nRet = 1;
                    }
                }

                Trace.WriteLine($"[UpmCeipSender]-Main, upload returned with [{nRet}].");
            }
            catch (Exception exception)
            {
                Trace.WriteLine($"[UpmCeipSender]-Main, failed with an exception [{exception.ToString()}].");
                nRet = 1;
            }
            finally
            {
                ceipEvent?.Dispose();
            }

            return nRet;
        }
    }
}
