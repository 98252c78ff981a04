using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using RalmeNo.Dialogs;

namespace RalmeNo.Utilities
{
    /// <summary>
    /// Base class for view model classes.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Public

        #region DisplayName

        /// <summary>
        /// Returns the user-friendly name of this object.
        /// Child classes can set this property to a new value,
        /// or override it to determine the value on-demand.
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Shared by all view models so dialogs can bind the selected TaggingItem without knowing
        /// the concrete view model type.
        /// </summary>
        public virtual TaggingItem SelectedTaggingItem { get; set; }

        #endregion // DisplayName

        #region Debugging

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // Defaults to false, so a bad name only triggers Debug.Fail; subclasses override
                // to make it throw.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
                else
                    Debug.Fail(msg);
            }
        }

        /// <summary>
        /// Returns whether an exception is thrown, or if a Debug.Fail() is used
        /// when an invalid property name is passed to the VerifyPropertyName method.
        /// The default value is false.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion // Debugging

        #endregion // Public

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Compiled away outside DEBUG builds because of the Conditional attribute, so release
            // builds never validate names.
            this.VerifyPropertyName(propertyName);

            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion // INotifyPropertyChanged Members

        #region IDisposable Members

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            // No unmanaged state here; Dispose only gives subclasses a hook through OnDispose.
            this.OnDispose();
        }

        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion // IDisposable Members

        /// <summary>
        /// Empty default so the base type can be called from shared code; only overriding view
        /// models react.
        /// </summary>
        public virtual void UpdateSelectedTaggingItem(string url, string manufacturer, string model)
        {

        }

        public virtual void UpdateProductTagEditorGrid()
        {

        }

    }
}
