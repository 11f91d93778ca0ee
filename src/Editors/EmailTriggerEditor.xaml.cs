/*
 * Lets the user edit an email trigger by passing each editor event on to emailServerControl. When
 * the trigger is changed, the control reloads; before the change, it saves. Validation takes its
 * result from the control's Validate.
 */
using AutoMate.Triggers.Email.Binders;
using AutoMate.Triggers.UI;
using AutoMate.Triggers.UI.WPF;

namespace AutoMate.Triggers.Email.UI.Editors
{
    /// <summary>
    /// This is the main editor class for AutoMate.Triggers.Email.
    /// </summary>
    [TriggerEditor(typeof(Triggers.EmailTrigger))]
    public partial class EmailTriggerEditor : TriggerEditor
    {
        private EmailBinder EmailBinder
        {
            // Casts the base DataBinder, so it throws InvalidCastException if the binder is of
            // another type.
            get { return (EmailBinder) DataBinder; }
        }

        public EmailTriggerEditor()
        {
            InitializeComponent();
            TriggerChanged += EmailTriggerEditor_TriggerChanged;
            TriggerChanging += EmailTriggerEditor_TriggerChanging;
            TriggerValidating += EmailTriggerEditor_TriggerValidating;
        }

        private void EmailTriggerEditor_TriggerChanged(object sender, TriggerChangedEventArgs args)
        {
            emailServerControl.Load();
        }

        private void EmailTriggerEditor_TriggerChanging(object sender, TriggerChangingEventArgs args)
        {
            emailServerControl.Save();
        }
        
        private void EmailTriggerEditor_TriggerValidating(object sender, TriggerValidatingEventArgs args)
        {
            // IsValid starts false, so the early return after failed validation leaves the trigger
            // marked invalid.
            args.IsValid = false;
            if (!emailServerControl.Validate(this)) return;
            args.IsValid = true;
        }
    }
}
