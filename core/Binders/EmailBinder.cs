using System.Collections.ObjectModel;
using AutoMate.Constructs.v11;

namespace AutoMate.Triggers.Email.Binders
{
    /// <summary>
    /// The binder of the email trigger: its connection settings and the filters that a message
    /// must pass.
    /// </summary>
    public class EmailBinder : EmailServerBinder
    {
        public ObservableCollection<EmailFilter> EmailFilters { get; set; } = new ObservableCollection<EmailFilter>();
    }
}
