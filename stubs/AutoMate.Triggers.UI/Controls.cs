// Stand-in for the host's trigger-editor library: its input controls. Each shows a failed
// validation's message as its tool tip, with a red border.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoMate.Triggers.UI.WPF.Controls
{
    /// <summary>
    /// A control that can show why its input is not valid.
    /// </summary>
    public interface IValidatingControl
    {
        void FailValidation(string message);
    }

    public class TextBox : System.Windows.Controls.TextBox, IValidatingControl
    {
        public void FailValidation(string message)
        {
            ToolTip = message;
            BorderBrush = Brushes.Red;
        }
    }

    /// <summary>
    /// WPF's PasswordBox is sealed, so this control holds one.
    /// </summary>
    public class PasswordBox : UserControl, IValidatingControl
    {
        private readonly System.Windows.Controls.PasswordBox _box = new System.Windows.Controls.PasswordBox();

        public PasswordBox()
        {
            Content = _box;
            GotKeyboardFocus += (sender, args) => _box.Focus();
        }

        public string Password
        {
            get { return _box.Password; }
            set { _box.Password = value ?? string.Empty; }
        }

        public void FailValidation(string message)
        {
            ToolTip = message;
            _box.BorderBrush = Brushes.Red;
        }
    }

    /// <summary>
    /// A combo box whose SelectionChanged hands the item unselected and the item selected.
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox, IValidatingControl
    {
        public new event RoutedPropertyChangedEventHandler<object> SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            SelectionChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldItem, SelectedItem));
        }

        public void FailValidation(string message)
        {
            ToolTip = message;
            BorderBrush = Brushes.Red;
        }
    }

    /// <summary>
    /// A hint shown beside an input.
    /// </summary>
    public class InfoText : TextBlock
    {
    }

    /// <summary>
    /// The host's settings of what a trigger does when it fires; the host fills them in.
    /// </summary>
    public class BehaviorControl : UserControl
    {
    }
}
