namespace Uploader
{
    static class CEIP_Constants
    {
        // Event sent by UPM service if "should run" evenets.
        public const string sCeipSendEventName = @"UPM_CEIP_ffe942cc-6147-4f51-85c5-6f8c42d72c95";
        public const string sTrackingID = "UA-00000000-0";
        public const string sCollectionURL = "https://www.google-analytics.com/collect";
    }
}
