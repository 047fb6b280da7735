/*
 * Base class that lets derived view models tell data-binding listeners about property changes
 * through INotifyPropertyChanged.
 */
namespace GALVAFEN.ViewModel
{
    public class ObservableObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
