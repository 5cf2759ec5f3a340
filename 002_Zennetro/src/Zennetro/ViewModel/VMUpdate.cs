/*
 * Compares the running assembly's version with one read from a web JSON service and offers an
 * update dialog when the web version is higher. CheckIfUpdated runs only while the local settings
 * allow that dialog, awaits GetWebVersion into the static webVersion field, then calls
 * CompareToVersion, which reads webVersion and currentVersion through their properties. Ticking
 * the dialog's don't-show box turns the setting off and saves the settings file. SetWebVersion
 * sends a version and password to localWwwPath and reports whether the reply echoes the version.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Zennetro.Service;
using Zennetro.View;

namespace Zennetro.ViewModel
{
    public class VMUpdate
    {
        #region Attribs 
        static string webVersion;
        /// <summary>
        /// Starts as the executing assembly's four-part version string and is the left side of
        /// every comparison.
        /// </summary>
        static string currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();       
        static bool isUpdated;
        static string localWwwPath = Zennetro.dz.fa.Ci();
        static HttpClient client = new HttpClient();
        #endregion

        #region Construct
        public VMUpdate()
        {
            // Each construction sets a ten-second timeout on the shared static client that
            // SetWebVersion uses; GetWebVersion creates its own client without it.
            client.Timeout=  new TimeSpan(0, 0, 10);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Declared async void, so callers cannot await it and their code continues before the
        /// check finishes.
        /// </summary>
        public async static void CheckIfUpdated()
        {
            if (Service.Controller.SettingsLocal.ShowUpdateDlg)
            {
                webVersion = await GetWebVersion();
                if (CompareToVersion()<0)
                {
                    VICustomMessage.ShowDialog(Zennetro.dz.fa.dk() + CurrentVersion + Zennetro.dz.fa.dL() + WebVersion + Zennetro.dz.fa.dl(), enButtonsOpt.None, Arsenal.Core.Utils.GenericUtils.GetImageFromRD(Zennetro.dz.fa.dM(), 90), false, Zennetro.dz.fa.dm(), Zennetro.dz.fa.dN(), Zennetro.dz.fa.dn(), true);
                    if (VICustomMessage.LastDlg.DlgResult == enDlgResult.Go)
                    {
                        Process.Start(Zennetro.dz.fa.dO() + webVersion + Zennetro.dz.fa.@do());
                    }
                    if (VICustomMessage.LastDlg.CbDontShowIsChecked)
                    {
                        Service.Controller.SettingsLocal.ShowUpdateDlg = false;
                        Service.Controller.SettingsLocal.SaveSettingsFile();
                    }

                }

            }
        }
        static int CompareToVersion()
        {
            var currenAsVer = System.Text.RegularExpressions.Regex.Matches(CurrentVersion, Zennetro.dz.fa.CI());
            var webAsVer = System.Text.RegularExpressions.Regex.Matches(WebVersion, Zennetro.dz.fa.CI());
            // Matched parts are compared pairwise and a missing part counts as 0, so matches 1,2
            // and 1,2,0 compare equal, while 1,2 against 1,3 returns -1 at the second part.
            for (int i = 0; i < Math.Max(currenAsVer.Count, webAsVer.Count); ++i)
            {
                // int.Parse throws on a match that is not an integer or exceeds the int range, and
                // nothing here catches it.
                int num = (i < currenAsVer.Count) ? int.Parse(currenAsVer[i].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
                int num2 = (i < webAsVer.Count) ? int.Parse(webAsVer[i].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
                if (num > num2)
                {
                    return 1;
                }
                if (num < num2)
                {
                    return -1;
                }
            }
            return 0;
        }
        private static async Task<string> GetWebVersion()
        {
            // This fallback is returned when the request, the status check or the JSON lookup
            // throws, because the empty catch swallows every exception.
            string version = Zennetro.dz.fa.M();
            try
            {
                var client = new System.Net.Http.HttpClient();
                var response = await client.GetAsync(Zennetro.dz.fa.dP());
                response.EnsureSuccessStatusCode();
                var jsondata = await response.Content.ReadAsStringAsync();
                var json = JsonConvert.DeserializeObject(jsondata);
                // Reads a nested value: an object node under one key, then a string property
                // inside it.
                var nde = ((Newtonsoft.Json.Linq.JObject)json)[Zennetro.dz.fa.CS()];
                version = nde.Value<string>(Zennetro.dz.fa.dp());
            }
            catch (Exception)
            {
            }
            return version;
        }
        public static async Task<bool> SetWebVersion(string ver, string pwd)
        {
            string url = Zennetro.dz.fa.dQ() + ver + Zennetro.dz.fa.dq()+ pwd;

            try
            {
                var response = await client.GetAsync(localWwwPath + Zennetro.dz.fa.dq()+url);
                // Success needs both a 2xx status and a body exactly equal to ver; any other
                // reply, or any exception, yields false.
                if (response.IsSuccessStatusCode)
                {
                    string jsondata = await response.Content.ReadAsStringAsync();
                    if (jsondata == ver)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion

        #region Propertys 
        public static string WebVersion
        {
            get { return webVersion; }
            set { webVersion = value; }
        }
        public static string CurrentVersion
        {
            get { return currentVersion; }
            set { currentVersion = value; }
        }
        public static bool IsUpdated
        {
            get { return isUpdated; }
            set { isUpdated = value; }
        }
        #endregion
    }
}
