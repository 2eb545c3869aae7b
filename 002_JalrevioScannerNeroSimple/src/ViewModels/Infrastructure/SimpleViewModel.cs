using Xamarin.Forms;

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure
{
    public class SimpleViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty delegate so PropertyChanged never needs a null check even with no
        /// subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Raises the property changed event for the bound writeable properties and all readonly bound properties.
        /// </summary>
        protected void RaiseAllPropertiesChanged()
        {
            // An empty property name tells bindings that every property on this object has
            // changed.
            PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Raises the property changed event on the supplied property.
        /// </summary>
        /// <param name="propExpr">An expression selecting the property to raise the changed event on.</param>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propExpr)
        {
            var propInfo = (PropertyInfo)((MemberExpression)propExpr.Body).Member;
            RaisePropertyChanged(propInfo.Name);
        }

        /// <summary>
        /// Raises the property changed event on the supplied property.
        /// </summary>
        /// <param name="propertyName">The name of a property to raise the changed event on.</param>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Always raised on the main thread and not awaited, so subscribers are notified
            // asynchronously, possibly after this method has returned.
            Device.InvokeOnMainThreadAsync(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            });
        }

        /// <summary>
        /// Sets the property value on the supplied backing field, if the values are not equal and raises a property changed event on the supplied property.
        /// </summary>
        /// <typeparam name="T">The type of the supplied values. For the equality check and the backing field type.</typeparam>
        /// <param name="storageField">The backing store (field) of the property to update.</param>
        /// <param name="newValue">The new value to update the property and corresponding backing field with.</param>
        /// <param name="propExpr">An expression selecting the property to raise the event on.</param>
        /// <returns>True if the property value has been changed, false otherwise.</returns>
        protected bool SetPropertyValue<T>(ref T storageField, T newValue, Expression<Func<T>> propExpr)
        {
            // Object.Equals handles nulls, so setting null over null raises nothing.
            if (Object.Equals(storageField, newValue))
            {
                return false;
            }

            storageField = newValue;
            var propInfo = (PropertyInfo)((MemberExpression)propExpr.Body).Member;
            RaisePropertyChanged(propInfo.Name);

            return true;
        }

        /// <summary>
        /// Sets the property value on the supplied backing field, if the values are not equal and raises a property changed event on the supplied property.
        /// </summary>
        /// <typeparam name="T">The type of the supplied values. For the equality check and the backing field type.</typeparam>
        /// <param name="storageField">The backing store (field) of the property to update.</param>
        /// <param name="newValue">The new value to update the property and corresponding backing field with.</param>
        /// <param name="propertyName">The name of the property to raise the event on - the calling member's name if not supplied.</param>
        /// <returns>True if the property value has been changed, false otherwise.</returns>
        protected bool SetPropertyValue<T>(ref T storageField, T newValue, [CallerMemberName] string propertyName = "")
        {
            if (Object.Equals(storageField, newValue))
            {
                return false;
            }

            storageField = newValue;
            RaisePropertyChanged(propertyName);

            return true;
        }
    }
}
