/*
 * Fixed ASCII command strings for the sensor, each written as is by ExecuteCommand; Set_Value is a
 * prefix without the closing "." the others carry.
 */
namespace MiriLor.Sensor
{
    public static class CommandProtocol
    {
        public static string Get_Data = "/000D5B.";
        public static string Get_Profile = "/02ACPR2D.";
        public static string Get_Threshold = "/05ACFRR7168.";
        public static string Erase_data = "/03ACFME60.";
        public static string Set_AddressExpoTHRLow = "/11ACFMA0800600069.";
        public static string Set_AddressExpoTHRHigh = "/11ACFMA080060046D.";
        public static string Get_Value = "/03ACFMR77.";
        public static string Set_Value = "/11ACFMW";     
    }
}
