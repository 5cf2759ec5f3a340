/*
 * User record with a database Id, account and display names, and an avatar that BsonIgnore keeps
 * out of the stored data. The two constants name the tables used for users and for their images.
 */
using System;
using System.Windows.Media;

namespace Zennetro.Model
{
    public class MDUser
    {
        public const string UserImagesTable = "UserImages";
        public const string UserTable = "Users";

        private Nullable<bool> _IsAuthorized;
        
        private Guid _Id;
        public Guid Id { get => _Id; set => _Id = value; }
        private string _Account;
        public string Account { get => _Account; set => _Account = value; }
        private string _UserName;
        public string UserName { get => _UserName; set => _UserName = value; }
        private string _UserIdAppStore;
        public string UserIdAppStore { get => _UserIdAppStore; set => _UserIdAppStore = value; }
        // Held as object so that the user record loads where WPF is absent (storage, tests).
        private object _AvatarImage;

        public MDUser()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Copies every field including Id, so the clone refers to the same stored user and shares
        /// the avatar object.
        /// </summary>
        public MDUser Clone()
        {
            return new MDUser()
            {
                Account = Account,
                UserName = UserName,
                UserIdAppStore = UserIdAppStore,
                AvatarImage = AvatarImage,
                Id = Id
            };
        }
        [LiteDB.BsonIgnore]
        public ImageSource AvatarImage { get => (ImageSource)_AvatarImage; set => _AvatarImage = value; }

    }
}
