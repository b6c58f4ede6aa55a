/*
 * A read-only text box records one key press, with its Ctrl, Shift and Alt state, as a KeyMapping
 * and shows it as a readable name plus its virtual-key code in hex. OnPreviewKeyDown takes every
 * key, turns the WPF key into a virtual-key code, and uses GetKeyDisplayName to ask Win32
 * ToUnicode for the character the current layout gives, with fixed names for keys that give none.
 * The mapping goes into the CapturedKey dependency property, whose change callback keeps the text
 * in step when the value is set from a binding. The focus handlers change the prompt and border
 * colour while nothing has been captured.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.WpfHelpers
{
    /// <summary>
    /// Custom control that captures keyboard input and displays the key name
    /// Click on the control and press any key combination to capture it
    /// </summary>
    public class KeyCaptureBox : TextBox
    {
        /// <summary>
        /// Registered with BindsTwoWayByDefault, so a binding to CapturedKey writes each capture
        /// back to its source without needing Mode=TwoWay; the null default is the uncaptured,
        /// placeholder state.
        /// </summary>
        public static readonly DependencyProperty CapturedKeyProperty =
            DependencyProperty.Register(nameof(CapturedKey), typeof(KeyMapping), typeof(KeyCaptureBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCapturedKeyChanged));

        public KeyMapping CapturedKey
        {
            get => (KeyMapping)GetValue(CapturedKeyProperty);
            set => SetValue(CapturedKeyProperty, value);
        }

        /// <summary>
        /// Runs on every change, including values pushed in by a binding; anything that is not a
        /// KeyMapping, such as null, restores the same grey italic prompt that the constructor
        /// sets.
        /// </summary>
        private static void OnCapturedKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is KeyCaptureBox control)
            {
                if (e.NewValue is KeyMapping keyMapping)
                {
                    control.Text = $"{keyMapping.DisplayName}  (VK: 0x{keyMapping.VirtualKeyCode:X2})";
                    control.FontStyle = FontStyles.Normal;
                    control.Foreground = Brushes.Black;
                }
                else
                {
                    control.Text = "Click here and press a key...";
                    control.FontStyle = FontStyles.Italic;
                    control.Foreground = Brushes.Gray;
                }
            }
        }

        public KeyCaptureBox()
        {
            // Read-only, so typed characters never reach Text; only code sets the text, and the
            // caret is hidden because there is nothing to edit.
            IsReadOnly = true;
            IsReadOnlyCaretVisible = false;
            Focusable = true;
            Cursor = Cursors.Hand;
            Text = "Click here and press a key...";
            FontStyle = FontStyles.Italic;
            Foreground = Brushes.Gray;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Marked handled before any check, so every key press, including a lone modifier that
            // is ignored below, ends here instead of being processed by the TextBox.
            e.Handled = true;

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            // Ignore modifier keys alone
            if (key == Key.LeftCtrl || key == Key.RightCtrl ||
                key == Key.LeftShift || key == Key.RightShift ||
                key == Key.LeftAlt || key == Key.RightAlt ||
                key == Key.LWin || key == Key.RWin)
            {
                // A lone modifier leaves the current capture unchanged, so the user can hold Ctrl
                // or Shift first and then press the key itself.
                return;
            }

            // Get modifiers
            var ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            var shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            var alt = (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

            // Convert WPF key to virtual key code
            var virtualKeyCode = KeyInterop.VirtualKeyFromKey(key);

            // Get the actual character the keyboard would produce for this key,
            // so punctuation keeps its real glyph (e.g. '.' stays '.', not 'OemPeriod')
            var keyName = GetKeyDisplayName(virtualKeyCode, shift);

            // Build display name
            var displayName = string.Empty;
            // Prefixes are always in Ctrl, Shift, Alt order; e.g. Ctrl+Shift+S gives "Ctrl + Shift
            // + " followed by the name of the shifted key.
            if (ctrl) displayName += "Ctrl + ";
            if (shift) displayName += "Shift + ";
            if (alt) displayName += "Alt + ";
            displayName += keyName;

            // Create key mapping
            var mapping = new KeyMapping
            {
                VirtualKeyCode = virtualKeyCode,
                Ctrl = ctrl,
                Shift = shift,
                Alt = alt,
                DisplayName = displayName
            };

            // Setting the property sends the mapping through the binding and runs
            // OnCapturedKeyChanged; the text uses the same format, e.g. Enter shows as "Enter
            // (VK: 0x0D)" because X2 pads to two hex digits.
            CapturedKey = mapping;
            Text = $"{displayName}  (VK: 0x{virtualKeyCode:X2})";
            FontStyle = FontStyles.Normal;
            Foreground = Brushes.Black;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Only the prompt wording changes, and the text stays grey and italic; the border
            // shows focus whether or not a key has been captured.
            if (CapturedKey == null)
            {
                Text = "Press a key combination...";
            }
            BorderBrush = Brushes.DodgerBlue;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Leaving without a capture restores the initial prompt and style, undoing the wording
            // set on focus.
            if (CapturedKey == null)
            {
                Text = "Click here and press a key...";
                FontStyle = FontStyles.Italic;
                Foreground = Brushes.Gray;
            }
            BorderBrush = Brushes.Gray;
        }

        /// <summary>
        /// Resolve the keyboard character a virtual key produces for the current
        /// modifier state, so displayed names match what's actually typed.
        /// </summary>
        private string GetKeyDisplayName(int vkCode, bool shift)
        {
            // Every key starts as up, so only Shift, when asked for, affects the translation; Ctrl
            // and Alt are left out, so Ctrl+A still resolves to a letter and not a control
            // character.
            var keyboardState = new byte[256];
            if (shift)
            {
                // VK_SHIFT
                keyboardState[0x10] = 0x80;
            }

            // Room for two UTF-16 units; its capacity is passed as the buffer length.
            var buffer = new StringBuilder(2);
            // Scan code and flags are 0, and ToUnicode uses the calling thread's keyboard layout
            // and returns how many characters it wrote.
            var result = ToUnicode((uint)vkCode, 0, keyboardState, buffer, buffer.Capacity, 0);
            // Only a single-character result is used; 0 (no translation), a negative dead-key
            // result or two characters fall through to the names below.
            if (result == 1)
            {
                var ch = buffer[0];
                // Enter gives '\r', Backspace '\b' and Tab '\t'; these control characters also
                // fall through to the named cases.
                if (!char.IsControl(ch))
                {
                    return ch.ToString();
                }
            }

            // Control characters (Enter, Backspace, Tab, arrows, ...) aren't printable,
            // so fall back to friendly names for those keys
            var wpfKey = KeyInterop.KeyFromVirtualKey(vkCode);
            // Arrows, Home, F-keys and similar keys produce no character; the default uses the
            // enum name, so F5 shows as "F5".
            switch (wpfKey)
            {
                case Key.Return: return "Enter";
                case Key.Back: return "Backspace";
                case Key.Tab: return "Tab";
                case Key.Escape: return "Escape";
                case Key.Space: return "Space";
                case Key.Delete: return "Delete";
                case Key.Insert: return "Insert";
                case Key.Home: return "Home";
                case Key.End: return "End";
                case Key.Prior: return "Page Up";
                case Key.Next: return "Page Down";
                case Key.Up: return "Up";
                case Key.Down: return "Down";
                case Key.Left: return "Left";
                case Key.Right: return "Right";
                default: return wpfKey.ToString();
            }
        }

        /// <summary>
        /// P/Invoke of Win32 ToUnicode; the StringBuilder is marshalled as an output wide-character
        /// buffer that receives the translated characters.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);
    }
}
