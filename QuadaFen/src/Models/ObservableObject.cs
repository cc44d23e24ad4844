using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuadaFen.Models
{
    /// <summary>
    /// Base class for bindable models. Setters go through SetProperty so that only real changes
    /// notify.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="backingStore">Backing store.</param>
        /// <param name="value">Value.</param>
        /// <param name="onChanged">On changed.</param>
        /// <param name="propertyName">Property name.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        protected bool SetProperty<T>(
            ref T backingStore, T value,
            System.Action onChanged = null,
            [CallerMemberName]string propertyName = "")
        {
            // Equal values return false without running onChanged or raising PropertyChanged. For
            // reference types this means the same instance.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            // onChanged runs after the field is stored and before listeners hear of the change.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged implementation

        /// <summary>
        /// Raises the property changed event raised for the caller with the specified propertyName
        /// </summary>
        /// <param name="propertyName">Property name.</param> defaults to calling member name
        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // CallerMemberName fills in the calling property, so callers from a setter pass no
            // name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
