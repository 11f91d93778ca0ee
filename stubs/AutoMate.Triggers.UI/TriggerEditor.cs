// Stand-in for the host's trigger-editor library (assembly AutoMate.Triggers.UI): the base of a
// trigger's editor, with the calls by which the host loads, validates and saves a trigger.
using System;
using System.Windows.Controls;
using AutoMate.Triggers.UI.WPF.Controls;

namespace AutoMate.Triggers.UI.WPF
{
    /// <summary>
    /// The base of every trigger editor. The host loads a trigger's binder into it, validates it
    /// and saves it through the events that the editor handles.
    /// </summary>
    public class TriggerEditor : UserControl
    {
        /// <summary>
        /// The binder of the trigger being edited; it is the editor's DataContext too.
        /// </summary>
        public object DataBinder { get; private set; }

        public event EventHandler<TriggerChangedEventArgs> TriggerChanged;

        public event EventHandler<TriggerChangingEventArgs> TriggerChanging;

        public event EventHandler<TriggerValidatingEventArgs> TriggerValidating;

        /// <summary>
        /// Shows the trigger whose binder is given.
        /// </summary>
        public void LoadTrigger(object binder)
        {
            DataBinder = binder;
            DataContext = binder;
            TriggerChanged?.Invoke(this, new TriggerChangedEventArgs(binder));
        }

        /// <summary>
        /// Returns whether the editor holds a valid trigger.
        /// </summary>
        public bool ValidateTrigger()
        {
            var args = new TriggerValidatingEventArgs();
            TriggerValidating?.Invoke(this, args);
            return args.IsValid;
        }

        /// <summary>
        /// Writes what the editor holds into the binder.
        /// </summary>
        public void SaveTrigger()
        {
            TriggerChanging?.Invoke(this, new TriggerChangingEventArgs(DataBinder));
        }

        /// <summary>
        /// Returns isValid; when it is false, shows the message on the control and focuses it.
        /// </summary>
        public bool Validate(Control control, bool isValid, string message)
        {
            if (!isValid)
            {
                (control as IValidatingControl)?.FailValidation(message);
                control.Focus();
            }
            return isValid;
        }
    }
}
