/*
 * Holds request ID, URL, verb, install ID and IP as private properties, and does not implement
 * IRequestInfo.
 */
namespace RalsaZo.Erp.Interfaces.Logging;
public class MobileLogRequestInfo
    {
    private string RequestID { get; set; } 

    private string Url { get; set; } 

    private string HttpVerb { get; set; } 

    private int InstallID { get; set; } 

    private string Ip { get; set; } 
}
