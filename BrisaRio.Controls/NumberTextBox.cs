/*
 * Keeps a TextBox to digits: typed text, the space key and pasted text are each checked before the
 * TextBox acts on them, and input holding any non-digit is dropped whole.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrisaRio.Controls
{
    /// <summary>
    /// A TextBox that accepts digits only, typed or pasted.
    /// </summary>
    public class NumberTextBox : TextBox
    {
        public NumberTextBox()
        {
            // The handler is registered per instance, so every NumberTextBox checks its own
            // pastes.
            DataObject.AddPastingHandler(this, OnPaste);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
            e.Handled = !e.Text.All(char.IsDigit);
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is blocked by key because WPF does not raise PreviewTextInput for it.
            e.Handled = e.Key == Key.Space;
            base.OnPreviewKeyDown(e);
        }

        private static void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // A paste with no Unicode text, or with text such as "12 3", is cancelled whole.
            if (!(e.DataObject.GetData(DataFormats.UnicodeText) is string text) || !text.All(char.IsDigit))
            {
                e.CancelCommand();
            }
        }
    }
}
