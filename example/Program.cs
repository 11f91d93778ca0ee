using System;
using System.Linq;
using System.Windows;
using AutoMate.Triggers.Email.Binders;
using AutoMate.Triggers.Email.Triggers;
using AutoMate.Triggers.Email.UI.Editors;
using AutoMate.Triggers.UI;
using AutoMate.Triggers.UI.WPF;

namespace AutoMate.Triggers.Email.Example
{
    /// <summary>
    /// Does the host's part: finds the editor of the email trigger, loads a new trigger into it,
    /// and validates and saves it when its window closes.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var editorType = typeof(EmailTriggerEditor).Assembly.GetTypes().Single(type =>
                type.GetCustomAttributes(typeof(TriggerEditorAttribute), false)
                    .Cast<TriggerEditorAttribute>().Any(attribute => attribute.TriggerType == typeof(EmailTrigger)));
            var editor = (TriggerEditor)Activator.CreateInstance(editorType);
            var binder = new EmailBinder();
            editor.LoadTrigger(binder);

            var window = new Window { Title = "Email trigger", Content = editor, Width = 480, Height = 720 };
            window.Closing += (sender, args) =>
            {
                // An invalid trigger keeps the window open, with the failing input shown.
                args.Cancel = !editor.ValidateTrigger();
                if (!args.Cancel)
                    editor.SaveTrigger();
            };
            new Application().Run(window);
        }
    }
}
