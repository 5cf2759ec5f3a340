/*
 * Gates a command on the current user being signed in and passing a remote per-user check, and
 * remembers users that pass. CheckLiluia first calls CheckIfUserIsLoged. When no user id is set,
 * that method offers a sign-in dialog and, after a successful native login, re-enters CheckLiluia.
 * A signed-in user already in the agreed list passes at once; otherwise checkLiluia probes
 * connectivity, downloads a JSON answer for the user id and serviceName while a progress bar is
 * shown, and maps it to an enCheckingStatus. The static errorMsg field carries failure text from
 * checkLiluia to the connection-issue dialog.
 */
using System.Collections.Generic;
using System.Windows;
using Zennetro.Initialize;
using Zennetro.Service;
using Zennetro.View;
using Zennetro.ViewModel;

namespace Zennetro.Service
{
    public  static class AtobaCore
    {
        /// <summary>
        /// Passed with the user id as the second format argument of the check URL.
        /// </summary>
        private static string serviceName = Zennetro.dz.fa.CW();
        /// <summary>
        /// Set by checkLiluia when a request or parse fails and shown as the detail text of the
        /// connection-issue dialog; it is null after a successful parse or after that dialog
        /// closes.
        /// </summary>
        public static string errorMsg;
        /// <summary>
        /// User ids that already passed the remote check, so later commands skip the network;
        /// nothing here removes entries, so a pass lasts for the process lifetime.
        /// </summary>
        static List<string> agreed = new List<string>();
        public static bool CheckLiluia(string commandName, string subMsg = null)
        {
            return doCheckLiluia(commandName, subMsg);
        }

        static bool doCheckLiluia(string commandName, string subMsg = null)
        {
            string userId = Zennetro.Service.Controller.UserCurrent.UserIdAppStore;
            string acc = Zennetro.Service.Controller.UserCurrent.Account;
            // False here covers both a declined sign-in and a failed check made inside the sign-in
            // path, so the command simply stops.
            if (!CheckIfUserIsLoged(commandName))
            {
                return false;
            }
            if (agreed.Contains(userId))
            {
                return true;
            }
            switch (checkLiluia(Service.Controller.UserCurrent.UserIdAppStore))
            {
                case enCheckingStatus.Liluia:
                    agreed.Add(userId);
                    return true;
                // Denied: subMsg, when given, replaces the default text built around commandName,
                // and a Go answer opens an external target through Process.Start; the command
                // returns false in every case, so it must be run again afterwards.
                case enCheckingStatus.NoLiluia:
                    VICustomMessage.ShowDialog((subMsg == null ? Zennetro.dz.fa.CJ() + commandName + Zennetro.dz.fa.Cj() : subMsg) + Zennetro.dz.fa.CK()  , enButtonsOpt.None,
                        Arsenal.Core.Utils.GenericUtils.GetImageFromRD(Zennetro.dz.fa.Ck(), 130), true, Zennetro.dz.fa.CL() + acc, Zennetro.dz.fa.Cl(), Zennetro.dz.fa.CM(), false, Zennetro.dz.fa.Cm(), Zennetro.dz.fa.CN());
                    if (VICustomMessage.LastDlg.DlgResult == enDlgResult.Go)
                    {
                        System.Diagnostics.Process.Start(Zennetro.dz.fa.J());
                    }
                    return false;
                case enCheckingStatus.IssueConnection:
                    VICustomMessage.ShowDialog(Zennetro.dz.fa.Cn() , enButtonsOpt.OK, Arsenal.Core.Utils.GenericUtils.GetImageFromRD(Zennetro.dz.fa.CO(), 90),
                        true, Zennetro.dz.fa.Co(), null, null, false, Zennetro.dz.fa.Cm(), errorMsg);
                    // Cleared after display so a later dialog cannot show a stale message.
                    errorMsg = null;
                    return false;
                default:
                    return false;
            }
        }
        public static bool CheckIfUserIsLoged(string commandName)
        {
            return doCheckIfUserIsLoged(commandName);
        }
        static bool doCheckIfUserIsLoged(string commandName)
        {
            // Only a null id counts as signed out; an empty string passes as signed in.
            if (Service.Controller.UserCurrent.UserIdAppStore == null)
            {
                VICustomMessage.ShowDialog(Zennetro.dz.fa.CP() + commandName + Zennetro.dz.fa.Cp(), enButtonsOpt.None, 
                    Arsenal.Core.Utils.GenericUtils.GetImageFromRD(Zennetro.dz.fa.CQ(), 90), true, Zennetro.dz.fa.Cq(), Zennetro.dz.fa.CR(), Zennetro.dz.fa.Cr());
                if ((VICustomMessage.LastDlg.DlgResult == enDlgResult.Go))
                {
                    // When the native login reports success, the full check runs through
                    // CheckLiluia, so the new user is also checked remotely before this returns
                    // true.
                    if (WebUtils.AcConnectWebServicesLogin())
                    {
                        if (CheckLiluia(commandName))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }
        static enCheckingStatus checkLiluia(string lastID)
        {
            enCheckingStatus checkingStatus = enCheckingStatus.NoLiluia;
            Arsenal.Core.Utils.VMProgressBar vmProgressBar = new Arsenal.Core.Utils.VMProgressBar();
            vmProgressBar.BeginWaiting();
            vmProgressBar.SetInderterminate();
            vmProgressBar.SetTytle(Zennetro.dz.fa.CS());
            vmProgressBar.ChangeStatus(Zennetro.dz.fa.Cs());
            // Cancelling this token calls CancelAsync on each client registered below.
            vmProgressBar.cancelToken = new System.Threading.CancellationTokenSource();
            try
            {
                using (var wc0 = new System.Net.WebClient())
                {
                    vmProgressBar.WC = wc0;
                    vmProgressBar.cancelToken.Token.Register(wc0.CancelAsync);
                    // The stream is opened and closed at once and only its success matters; any
                    // exception marks a connection issue and skips the main request.
                    using (wc0.OpenRead(Zennetro.dz.fa.CT()))
                    {
                    }
                }
            }
            catch (System.Exception)
            {

                errorMsg =  Zennetro.dz.fa.Ct();
                checkingStatus = enCheckingStatus.IssueConnection;
            }
            if (checkingStatus!= enCheckingStatus.IssueConnection)
            {
                try
                {
                    using (var wc = new System.Net.WebClient())
                    {
                        // A null lastID makes EscapeUriString throw, which the outer catch turns
                        // into IssueConnection carrying the exception message.
                        var url = string.Format(Zennetro.dz.fa.CU(), System.Uri.EscapeUriString(lastID), System.Uri.EscapeUriString(serviceName));
                        vmProgressBar.WC = wc;
                        vmProgressBar.cancelToken.Token.Register(wc.CancelAsync);
                        var jsonString0 = wc.DownloadString(url);
                        try
                        {
                            // Malformed JSON, a missing property or a value that cannot convert to
                            // bool all reach the inner catch and count as IssueConnection, not as
                            // a denial.
                            var jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString0);
                            if ((bool)jsonObj[Zennetro.dz.fa.Cu()])
                            {
                                checkingStatus = enCheckingStatus.Liluia;
                            }
                            else
                            {
                                checkingStatus = enCheckingStatus.NoLiluia;
                            }
                            errorMsg = null;
                        }
                        catch (System.Exception)
                        {
                            errorMsg = Zennetro.dz.fa.CV();
                            checkingStatus = enCheckingStatus.IssueConnection;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    checkingStatus = enCheckingStatus.IssueConnection;
                    errorMsg = ex.Message;
                    // The inner exception's message, when present, is appended after another dz.fa
                    // value.
                    errorMsg += ex.InnerException != null ? Zennetro.dz.fa.Cv() + ex.InnerException.Message : Zennetro.dz.fa.P();
                }
            }
            // Reached on every path because every exception above is caught, so the progress bar
            // is always closed.
            vmProgressBar.EndWaiting();
            return checkingStatus;
        }        
    }
}
