/*
 * Keeps the most recent SMS verification response in a static slot that ApiServices.GetSMSVeriy
 * writes and other code can read; SmsResultModel mirrors the fields of the server's JSON reply.
 */
namespace Valbeno.MobileApp.Helpers
{
    public static class SMSResult
    {
        public static SmsResultModel SmsResultModel { get; set; }
    }

    public class SmsResultModel
    {
        public bool IsSuccess { get; set; }
        public string SmsCode { get; set; }
        public string Result { get; set; }
        public string PhoneNumber { get; set; }
        public string Status { get; set; }
        public string Data { get; set; }
        public string Message { get; set; }
    }
}
