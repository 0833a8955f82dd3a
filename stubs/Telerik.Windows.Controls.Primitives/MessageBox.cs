// Stand-in for the maker's message box and input prompt (phone control library): a small modal WPF window with the
// title, the message, an optional check box or text box, and the buttons; the first button answers OK, the second
// Cancel, closing the window None.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows a message box or text input prompt as a modal WPF window, owned by the main window
    /// when it is visible, and blocks until the window closes. It then returns an already completed
    /// task holding the result. Both entry points turn their button choice into captions and pass a
    /// fresh result object to Dialog.Show. Dialog.Show stacks the message, an optional text box, a
    /// check box (collapsed when it has no content) and at most two buttons. The first button sets
    /// OK and the second sets Cancel; closing the window any other way leaves None.
    /// </summary>
    public enum MessageBoxButtons
    {
        Ok,
        OkCancel,
        OKCancel = OkCancel,
    }

    public enum DialogResult
    {
        None,
        OK,
        Cancel,
    }

    public class MessageBoxClosedEventArgs : System.EventArgs
    {
        public DialogResult Result { get; internal set; }

        public bool IsCheckBoxChecked { get; internal set; }
    }

    public class InputPromptClosedEventArgs : MessageBoxClosedEventArgs
    {
        public string Text { get; internal set; }
    }

    public static class RadMessageBox
    {
        public static Task<MessageBoxClosedEventArgs> ShowAsync(object title, MessageBoxButtons buttons, object message, string checkBoxContent = null, bool isCheckBoxChecked = false, bool vibrate = true, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment verticalAlignment = VerticalAlignment.Top)
        {
            return ShowAsync(ButtonContents(buttons), title, message, checkBoxContent, isCheckBoxChecked, vibrate, horizontalAlignment, verticalAlignment);
        }

        public static Task<MessageBoxClosedEventArgs> ShowAsync(IEnumerable<object> buttonsContent, object title = null, object message = null, string checkBoxContent = null, bool isCheckBoxChecked = false, bool vibrate = true, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment verticalAlignment = VerticalAlignment.Top)
        {
            var result = new MessageBoxClosedEventArgs();
            Dialog.Show(result, buttonsContent, title, message, checkBoxContent, isCheckBoxChecked, null);
            return Task.FromResult(result);
        }

        internal static IEnumerable<object> ButtonContents(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OkCancel:
                    return new object[] { "ok", "cancel" };
                default:
                    return new object[] { "ok" };
            }
        }
    }

    public static class RadInputPrompt
    {
        public static Task<InputPromptClosedEventArgs> ShowAsync(object title, MessageBoxButtons buttons = MessageBoxButtons.OkCancel, object message = null, string checkBoxContent = null, bool isCheckBoxChecked = false, bool vibrate = true, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment verticalAlignment = VerticalAlignment.Top, Style textBoxStyle = null)
        {
            var result = new InputPromptClosedEventArgs();
            var textBox = new RadTextBox { Style = textBoxStyle };
            Dialog.Show(result, RadMessageBox.ButtonContents(buttons), title, message, checkBoxContent, isCheckBoxChecked, textBox);
            result.Text = textBox.Text;
            return Task.FromResult(result);
        }
    }

    internal static class Dialog
    {
        internal static void Show(MessageBoxClosedEventArgs result, IEnumerable<object> buttonsContent, object title, object message, string checkBoxContent, bool isCheckBoxChecked, TextBox textBox)
        {
            var panel = new StackPanel { Margin = new Thickness(12) };
            var window = new Window { Content = panel, Title = title == null ? string.Empty : title.ToString(), SizeToContent = SizeToContent.WidthAndHeight, Owner = Application.Current == null || Application.Current.MainWindow == null || !Application.Current.MainWindow.IsVisible ? null : Application.Current.MainWindow };
            panel.Children.Add(new ContentPresenter { Content = message });
            if (textBox != null)
            {
                panel.Children.Add(textBox);
            }

            var checkBox = new CheckBox { Content = checkBoxContent, IsChecked = isCheckBoxChecked, Visibility = checkBoxContent == null ? Visibility.Collapsed : Visibility.Visible };
            panel.Children.Add(checkBox);
            var buttonsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(buttonsPanel);
            var answers = new[] { DialogResult.OK, DialogResult.Cancel };
            int index = 0;
            foreach (object content in buttonsContent.Take(answers.Length))
            {
                DialogResult answer = answers[index++];
                var button = new Button { Content = content, Margin = new Thickness(4) };
                button.Click += (sender, e) =>
                {
                    result.Result = answer;
                    window.Close();
                };
                buttonsPanel.Children.Add(button);
            }

            window.ShowDialog();
            result.IsCheckBoxChecked = checkBox.IsChecked == true;
        }
    }
}
