/*
 * Provides the shared change-notification base for the view models. Property setters go through
 * SetProperty, which skips equal values and raises PropertyChanged. Every raised change other than
 * IsModified also sets IsModified to true, so any bound edit marks the model as modified.
 * LoadAsync and UnloadAsync are no-op hooks that subclasses override.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Threading.Tasks;

using QuadaFen.Util;

namespace QuadaFen.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isModified;
        private string title = string.Empty;
        bool isBusy;

        public bool IsModified
        {
            get => isModified;
            set => SetProperty(ref isModified, value);
        }

        public virtual Task LoadAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task UnloadAsync()
        {
            return Task.CompletedTask;
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            Action onChanged = null,
            [CallerMemberName] string propertyName = null)
        {
            // Returns false without notifying when EqualityComparer<T>.Default finds the values
            // equal, so assigning the same value again raises no event and does not mark the model
            // modified.
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();

            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var changed = PropertyChanged;
            // With no subscribers the method returns before touching IsModified, so changes made
            // before anything binds leave IsModified unchanged.
            if (changed == null)
                return;

            // IsModified is excluded so that setting it, which calls this method again, does not
            // recurse; its own event is raised before the event for the original property.
            if (propertyName != "IsModified")
            {
                IsModified = true;
            }

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
