/*
 * Declares the native web-services sign-in call used by AtobaCore when no user id is set.
 */
namespace Zennetro.Service
{
    public class WebUtils
    {
        [System.Runtime.InteropServices.DllImport("AcConnectWebServices.arx", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "AcConnectWebServicesLogin")]
        public static extern bool AcConnectWebServicesLogin();
    }
}
