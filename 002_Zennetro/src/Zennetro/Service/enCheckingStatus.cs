/*
 * Declares a three-state check result whose members number 0 to 2 in declaration order.
 */
using System.Net.Sockets;
using Autodesk.AutoCAD.ApplicationServices;
using Newtonsoft.Json.Linq;
using Zennetro.View;
using Zennetro.ViewModel;

namespace Zennetro.Service
{
    public enum enCheckingStatus {
        Liluia , NoLiluia, IssueConnection
    }
}
