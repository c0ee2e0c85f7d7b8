// Stand-in for the library of the service that launches GPS_Switch on its real machine.
// Its launch check passes: here the program is taken as launched by that service.
namespace MSIFoundationLibrary.InvokeApplication
{
    public static class InvokeApplication
    {
        public static void ApplicationInvokedByMSIFoundationService()
        {
        }
    }
}
