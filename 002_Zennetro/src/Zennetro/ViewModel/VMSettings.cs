/*
 * Exposes the local settings model for editing and applies it. SelectUserImage lets the user pick
 * an image, crops it in VIAvatarImage and loads the result as the avatar, recording the cropped
 * file's path. ApplyUserChanges then stores that file in the settings database, deletes it, saves
 * the settings file and refreshes the user record in each open notebook's temp database. Most
 * property setters write straight into MdSettings and raise their own name, so edits reach the
 * model at once and are persisted only by ApplyUserChanges.
 */
using Arsenal.Core.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zennetro.Model;
using Zennetro.Properties;
using Zennetro.Service;
using Zennetro.View;

namespace Zennetro.ViewModel
{
    public class VMSettings : NotifyPropertyChangedBase
    {
        private MDSettings mdSettings;
        private string slectedImageFile;

        public VMSettings(MDSettings mdSett)
        {
            this.MdSettings = mdSett;
            // UserImg is raised once so the current avatar binds at start.
            FirePropertyChanged("UserImg");
        }

        public MDSettings MdSettings
        {
            get { return mdSettings; }
            set { mdSettings = value; }
        }


        public void SelectUserImage()
        {
            var op = new OpenFileDialog();
            op.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";

            // A null dialog result counts as cancel.
            if (op.ShowDialog().GetValueOrDefault())
            {
                VIAvatarImage dlgWin = new VIAvatarImage(op.FileName);
                Controller.SetDefaultWindowsOwner(dlgWin);

                if (Controller.ShowDialog(dlgWin).GetValueOrDefault())
                {
                    // The cropped file's path is kept for ApplyUserChanges, which stores and then
                    // deletes it.
                    SlectedImageFile = VIAvatarImage.AvatarImageFilePath;

                    // convert croped image to bitmap image
                    BitmapImage serImage = new BitmapImage();
                    using (System.Drawing.Bitmap croppedPic = new System.Drawing.Bitmap(VIAvatarImage.AvatarImageFilePath))
                    {
                        new System.Drawing.Bitmap(croppedPic); // make a copy becouse .GetHbitmap() produces exception on .Dispose()

                        System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(croppedPic.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());

                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The bitmap is re-encoded as PNG in memory; CacheOption OnLoad makes
                            // EndInit decode it fully, so the image stays valid after the stream
                            // is disposed.
                            croppedPic.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                            ms.Position = 0;
                            serImage.BeginInit();
                            serImage.StreamSource = ms;
                            serImage.CacheOption = BitmapCacheOption.OnLoad;
                            serImage.EndInit();
                        }
                    }


                    
                    // The avatar is set on the model at once, before ApplyUserChanges stores the
                    // file.
                    this.MdSettings.CurrentUser.AvatarImage = serImage;
                    FirePropertyChanged("UserImg");
                }
            }
        }

        public void ApplyUserChanges()
        {
            

            // With no image chosen the path is null and File.Exists returns false, so the stored
            // database image is left as it was.
            if (File.Exists(SlectedImageFile))
            {
                // update image db file with new image file
                ALiteDB.CRUD.AddFile(Controller.DBSettConnection, MDUser.UserImagesTable, this.MdSettings.CurrentUser.Id.ToString(), VIAvatarImage.AvatarImageFilePath);
        
                // The cropped file is removed once it is in the database.
                if (File.Exists(VIAvatarImage.AvatarImageFilePath))
                    File.Delete(VIAvatarImage.AvatarImageFilePath);
            }

            // Settings are replaced and saved before notebooks are updated, because
            // UpdateCurrentUserInFileDB reads Controller.SettingsLocal.CurrentUser.
            Controller.SettingsLocal = this.MdSettings;
            Controller.SettingsLocal.SaveSettingsFile();
        
            if (Controller._vmPalette != null)
            {
                foreach (VMNotebook vmNoteb in Controller._vmPalette.OpendNotebook)
                {
                    vmNoteb.UpdateCurrentUserInFileDB();
                }
            }
        
        }

        public virtual ICommand icmdSelectImage
        {
            get { return new RelayCommand(o => SelectUserImage()); }
        }

        public string Account
        {
            get { return MdSettings.CurrentUser.Account; }
            set {
                MdSettings.CurrentUser.Account = value;
                FirePropertyChanged("Account");
            }
        }

        public string UserName
        {
            get { return MdSettings.CurrentUser.UserName; }
            set
            {
                MdSettings.CurrentUser.UserName = value;
                FirePropertyChanged("UserName");
            }
        }

        public bool ShowSplashScreen
        {
            get { return this.MdSettings.ShowSplashScreen; }
            set
            {
                this.MdSettings.ShowSplashScreen = value;
                FirePropertyChanged("ShowSplashScreen");
            }
        }

        public bool ShowUpdateDlg
        {
            get { return this.MdSettings.ShowUpdateDlg; }
            set
            {
                this.MdSettings.ShowUpdateDlg = value;
                FirePropertyChanged("ShowUpdateDlg");
            }
        }

        public bool ShowDevMode
        {
            get { return this.MdSettings.ShowDevMode; }
            set
            {
                this.MdSettings.ShowDevMode = value;
                FirePropertyChanged("ShowDevMode");
            }
        }

        public ImageSource UserImg
        {
            get { return this.MdSettings.CurrentUser.AvatarImage; }
        }

        /// <summary>
        /// Descriptions of the enAnimationSpeed values in the order Enum.GetValues returns them,
        /// sorted by value.
        /// </summary>
        public List<string> AnimationSpeedSource => new List<object>(Enum.GetValues(typeof(enAnimationSpeed))
                                              .Cast<object>())
                                              .Select(v => GenericUtils.GetDescription((Enum)v))
                                              .ToList();

        public int AnimationSpeedIndex
        {
            // The list position is cast straight to the enum, so an index matches its description
            // only while the enum values run 0, 1, 2 and so on in order.
            get { return (int)MdSettings.AnimationSpeed; }
            set
            {
                MdSettings.AnimationSpeed = (enAnimationSpeed)value;
                FirePropertyChanged("AnimationSpeedIndex");
            }
        }

        public string SlectedImageFile
        {
            get { return slectedImageFile; }
            set { slectedImageFile = value; }
        }

        public void CheckLiluia()
        {
            // A dialog appears only when the check passes; otherwise nothing is shown.
            if (AtobaCore.CheckLiluia("SEARCH INTERNET TEST", "TEST"))
            {
                VICustomMessage.ShowDialog("SEARCH INTERNET " + Controller.UserCurrent.Account + " - TEST OK !!!", enButtonsOpt.OK,
                        GenericUtils.GetImageFromRD("Resources/GreenCheck128.png", 130), true, "Congratulations Mr " + Controller.UserCurrent.Account, null, null,
                        false, null, null, null, null, null, GenericUtils.GetImageFromRD("Resources/Trophy.png", 55), null, null, null);
            }
        }

        public virtual ICommand icmdCheckLiluia
        {
            get { return new RelayCommand(o => CheckLiluia()); }
        }

        /// <summary>
        /// Logged in means the account differs from the LocalUser default in the application
        /// settings.
        /// </summary>
        public bool IsLoggedIn => (Account != Settings.Default.LocalUser);

    }
}
