using System.ComponentModel;

namespace Arsenal.Core.Utils
{
    /// <summary>
    /// Base of the view models: tells bound views that a property changed. FirePropertyChanged is
    /// public because callers also raise it on other objects.
    /// </summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
