/*
 * Base for change-notifying models: derived setters call SetProperty, which assigns the field and
 * then raises PropertyChanged through the overridable OnPropertyChanged.
 */
using System;
using System.ComponentModel;

namespace Bribebex.PTrade.SmartInvest
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, string propertyName = null)
        {
            // Object.Equals handles null on either side, so going from null to null is no change.
            if (Object.Equals(field, value)) return false;

            field = value;
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected void RaisePropertyChanged(string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null invocation.
            var temp = PropertyChanged;
            if (temp != null)
                temp(this, e);
        }
    }
}
