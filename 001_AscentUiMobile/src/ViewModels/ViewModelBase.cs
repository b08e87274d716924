using System.Collections.Generic;
using System.ComponentModel;

namespace Ascent.Ui.Mobile.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification for the bindings, the busy flag and
    /// the callbacks a page joins to show alerts and receive completion.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        private bool _isBusy;

        public delegate void Completed(CompletedEventArgs args);
        public delegate void AlertUserDelegate(string title, string message, string cancel);
        public AlertUserDelegate AlertUser;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                SetProperty(ref _isBusy, value, nameof(IsBusy));
            }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the current one.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }
            backingStore = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
