using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RenteZo
{
    /// <summary>
    /// Base of the view models: change notification for the bindings, and IDataErrorInfo
    /// whose error for a property comes from OnValidate.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get { return OnValidate(columnName); }
        }

        /// <summary>
        /// Checks the named property against its DataAnnotations attributes.
        /// </summary>
        /// <returns>null in case of success or the first error message in case of failure</returns>
        protected virtual string OnValidate(string propertyName)
        {
            object value = GetType().GetProperty(propertyName).GetValue(this, null);
            ValidationContext context = new ValidationContext(this, null, null) { MemberName = propertyName };
            List<ValidationResult> results = new List<ValidationResult>();
            if (Validator.TryValidateProperty(value, context, results))
            {
                return null;
            }
            return results[0].ErrorMessage;
        }
    }
}
