using System.Collections.ObjectModel;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    /// <summary>
    /// Rows collected for one dialog, in the order they are added; a dialog shows them by setting
    /// its ListData.ItemsSource to LstData.
    /// </summary>
    public class VMEasyDataList : NotifyPropertyChangedBase
    {
        public ObservableCollection<VMEasyDataItem> LstData { get; } = new ObservableCollection<VMEasyDataItem>();

        public void AddDataWithPattern(VMEasyDataItem item)
        {
            LstData.Add(item);
        }
    }
}
