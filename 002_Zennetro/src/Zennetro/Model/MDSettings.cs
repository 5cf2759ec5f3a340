/*
 * Application settings stored as a single LiteDB record with Id 1, including the list of users
 * seen so far and the last AutoCAD user. Each time CurrentUser is read, it asks UserAccount for
 * the account in effect. When that account differs from the cached user, it switches to the
 * matching known user or adds a new one, loads that user's avatar, and makes the open notebooks'
 * note views re-read their user fields.
 */
using SettingsLocal = Zennetro.Service.Controller;
using Arsenal.Core.Utils;
using Autodesk.AutoCAD.ApplicationServices.Core;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Zennetro.Service.ALiteDB;
using Zennetro.Service.Services;

namespace Zennetro.Model
{
    public class MDSettings
    {
        private int _Id = 1;
        public int Id { get => _Id; set => _Id = value; }

        private bool _ShowSplashScreen = true;
        public bool ShowSplashScreen { get => _ShowSplashScreen; set => _ShowSplashScreen = value; }

        private bool _ShowUpdateDlg = true;
        public bool ShowUpdateDlg { get => _ShowUpdateDlg; set => _ShowUpdateDlg = value; }

        private bool _ShowDevMode;
        public bool ShowDevMode { get => _ShowDevMode; set => _ShowDevMode = value; }
        private List<MDUser> _ListAlreadyLoggedinUsers;
        public List<MDUser> ListAlreadyLoggedinUsers { get => _ListAlreadyLoggedinUsers; set => _ListAlreadyLoggedinUsers = value; }
        private MDUser _LastAutodeskUser;
        public MDUser LastAutodeskUser { get => _LastAutodeskUser; set => _LastAutodeskUser = value; }

        private MDUser _CurrentUser;

        [BsonIgnore]
        public MDUser CurrentUser
        {
            get
            {
                MDUser currentUserNow = UserAccount();
                // Only an account change enters this block; reading again with the same account
                // returns the cached user at once.
                if (_CurrentUser == null || _CurrentUser.Account != currentUserNow.Account)
                {
                    var userInList = ListAlreadyLoggedinUsers.Where(_user => _user.Account == currentUserNow.Account).FirstOrDefault();
                    //change user
                    if (userInList == null)
                    {
                        _CurrentUser = currentUserNow;
                        ListAlreadyLoggedinUsers.Add(currentUserNow);
                    }
                    else
                        _CurrentUser = userInList;


                    // The avatar is fetched from the user images table using the user's Id as
                    // text, with a stock image from resources when none is stored.
                    _CurrentUser.AvatarImage = CRUD.GetImage(SettingsLocal.DBSettConnection, MDUser.UserImagesTable, _CurrentUser.Id.ToString());

                    if (_CurrentUser.AvatarImage == null)
                        _CurrentUser.AvatarImage = GenericUtils.GetImageFromRD("No_Image_Available", 128, null);

                    /*
                     * when Autocad user change (gets logged in), the image login window gets updated, 
                     * after that is also good to update Notebook Notes
                     */
                    if (SettingsLocal._vmPalette != null)
                        foreach (var notebook in SettingsLocal._vmPalette.OpendNotebook)
                            foreach (var item in notebook.RootNote.GetAllNotes(false))
                            {
                                // Clearing the cached user makes each note look it up again from
                                // its notebook.
                                item.MdNote.User = null;
                                item.FirePropertyChanged("User");
                                item.FirePropertyChanged("UserName");
                                item.FirePropertyChanged("UserAvatarImage");
                                item.FirePropertyChanged("LastChange");
                            }
                }

                return _CurrentUser;
            }
            set
            {
                _CurrentUser = value;

            }
        }

        private MDDrawingStyle _DefaultStyle;
        public MDDrawingStyle DefaultStyle { get => _DefaultStyle; set => _DefaultStyle = value; }

        private enAnimationSpeed _AnimationSpeed;
        public enAnimationSpeed AnimationSpeed { get => _AnimationSpeed; set => _AnimationSpeed = value; }

        private bool _WelcomeShown;
        public bool WelcomeShown { get => _WelcomeShown; set => _WelcomeShown = value; }
        #region constructor
        public MDSettings()
        {
            ListAlreadyLoggedinUsers = new List<MDUser>();
            DefaultStyle = new MDDrawingStyle();
            AnimationSpeed = enAnimationSpeed.Medium;
        }
        /// <summary>
        /// The copy shares the same user list object and LastAutodeskUser rather than copying them,
        /// and clones only the style. It leaves Id at its default and CurrentUser unset.
        /// </summary>
        public MDSettings Clone()
        {
            return new MDSettings()
            {
                ShowSplashScreen = ShowSplashScreen,
                ShowUpdateDlg = ShowUpdateDlg,
                ShowDevMode = ShowDevMode,
                ListAlreadyLoggedinUsers = ListAlreadyLoggedinUsers,
                DefaultStyle = DefaultStyle.Clone(),
                AnimationSpeed = AnimationSpeed,
                LastAutodeskUser = LastAutodeskUser,
                WelcomeShown = WelcomeShown
            };
        }
        #endregion

        /// <summary>
        /// Overwrites the settings record in the settings database; BsonIgnore properties such as
        /// CurrentUser are not written.
        /// </summary>
        public void SaveSettingsFile()
        {
            CRUD.UpdateObject(this, SettingsLocal.DBSettConnection, MDBTables.TableMDSettings);
        }

        /// <summary>
        /// In desktop mode a remembered LastAutodeskUser wins, and otherwise the Windows user is
        /// used. In the other mode the AutoCAD CONTACTINFO variable names the account. When it is
        /// empty, a guest account with no store id is returned; otherwise the store id comes from
        /// ADC_USER_ID and the user is remembered as LastAutodeskUser. Each call builds a new
        /// MDUser unless it returns the remembered one.
        /// </summary>
        public MDUser UserAccount()
        {
            MDUser user = new MDUser();
            if (SettingsLocal.IsDesktop)
            {

                if (LastAutodeskUser != null)
                    return LastAutodeskUser;

                user.Account = Environment.UserName;
                user.UserIdAppStore = WindowsIdentity.GetCurrent().Name;
                user.UserName = Environment.UserName;
            }
            else
            {
                string account = (string)Application.GetSystemVariable("CONTACTINFO");
                if (string.IsNullOrEmpty(account))
                    user.Account = Constants.GuessNameUser;
                else
                {
                    user.Account = account;
                    user.UserIdAppStore = (string)Application.GetSystemVariable("ADC_USER_ID");
                    user.UserName = user.Account;
                    LastAutodeskUser = user;
                }
            }
            return user;
        }
    }
}
