/*
 * Keeps at most one error message per property name and exposes it through IDataErrorInfo and
 * PropertyChanged. Validate checks a value against the DataAnnotations attributes of the named
 * property and stores or clears its error. CatchExceptions runs an action and returns an
 * ExceptionHandler; callers chain HandleException calls on it and end with ThrowIfUnhandled.
 * SetError and RemoveError only change the dictionary and raise no event, so derived classes
 * decide when to notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;

namespace MasterModbus.Presentation.MVP
{
    /// <summary>
    /// Модель представления с проверкой значений по атрибутам DataAnnotations и списком ошибок свойств.
    /// </summary>
    public abstract class BaseViewModelWithDataAnnotation : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Keyed by property name, and a later SetError for the same name overwrites the earlier
        /// message.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All stored messages joined by new lines. The result is an empty string when there are no
        /// errors.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, _errors.Values);

        /// <summary>
        /// Returns an empty string, not null, for a property without an error, which WinForms
        /// ErrorProvider treats as no error.
        /// </summary>
        public string this[string columnName] => _errors.TryGetValue(columnName, out var error) ? error : string.Empty;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The ValidationContext names this object and the property, so the attributes declared on
        /// that property of the derived class are used.
        /// </summary>
        protected bool Validate(object value, string propertyName)
        {
            var results = new List<ValidationResult>();
            if (Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, results))
            {
                RemoveError(propertyName);
                return true;
            }

            // Only the first failed result is kept. A failing TryValidateProperty fills the list,
            // so index 0 exists.
            SetError(propertyName, results[0].ErrorMessage);
            return false;
        }

        protected void SetError(string propertyName, string error)
        {
            _errors[propertyName] = error;
        }

        protected bool RemoveError(string propertyName)
        {
            return _errors.Remove(propertyName);
        }

        /// <summary>
        /// Выполняет действие; исключение, которое обработает цепочка HandleException, становится ошибкой свойства,
        /// необработанное пробрасывает ThrowIfUnhandled в конце цепочки.
        /// </summary>
        protected ExceptionHandler CatchExceptions(Action action, string propertyName)
        {
            // On success any earlier error of the property is cleared. The returned handler holds
            // no exception, so its HandleException calls do nothing and ThrowIfUnhandled does not
            // throw.
            try
            {
                action();
                RemoveError(propertyName);
                return new ExceptionHandler(this, propertyName, null);
            }
            catch (Exception ex)
            {
                // The exception is held, not rethrown. It surfaces only when ThrowIfUnhandled is
                // called on the returned handler.
                return new ExceptionHandler(this, propertyName, ex);
            }
        }

        /// <summary>
        /// Carries one caught exception through a fluent chain. For example, with a
        /// FormatException,
        /// .HandleException&lt;FormatException&gt;().HandleException&lt;Exception&gt;().ThrowIfUnhandled()
        /// handles it in the first call only and then throws nothing.
        /// </summary>
        protected sealed class ExceptionHandler
        {
            private readonly BaseViewModelWithDataAnnotation _viewModel;
            private readonly string _propertyName;
            /// <summary>
            /// Set to null once an exception is handled, so only the first matching HandleException
            /// in a chain acts on it.
            /// </summary>
            private Exception _exception;

            internal ExceptionHandler(BaseViewModelWithDataAnnotation viewModel, string propertyName, Exception exception)
            {
                _viewModel = viewModel;
                _propertyName = propertyName;
                _exception = exception;
            }

            /// <summary>
            /// Обрабатывает исключение типа TException: вызывает handler и записывает ошибку свойства
            /// (message или сообщение исключения).
            /// </summary>
            public ExceptionHandler HandleException<TException>(Action<TException> handler = null, string message = null)
                where TException : Exception
            {
                if (_exception is TException exception)
                {
                    // The optional handler runs before the property error is written. If the
                    // handler throws, no error is stored and the exception stays pending.
                    handler?.Invoke(exception);
                    _viewModel.SetError(_propertyName, message ?? exception.Message);
                    _exception = null;
                }

                return this;
            }

            /// <summary>
            /// Пробрасывает исключение, которое не обработал ни один HandleException цепочки.
            /// </summary>
            public void ThrowIfUnhandled()
            {
                if (_exception != null)
                    ExceptionDispatchInfo.Capture(_exception).Throw();
            }
        }
    }
}
