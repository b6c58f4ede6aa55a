/*
 * A behavior for a UserControl. When its Validate value changes to Invalid, it shakes the host
 * window by moving it to random nearby positions, then puts it back and resets the value to Clean.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Torrimex.Print.Wpf.Model;

namespace Torrimex.Print.Wpf.DependencyProps
{
    public class ValidateBehavior : Behavior<UserControl>
    {
        /// <summary>
        /// The property is registered as "Validate", the CLR property name, even though the field
        /// is named ActivatedProperty.
        /// </summary>
        public static readonly DependencyProperty ActivatedProperty =
         DependencyProperty.Register("Validate", typeof(UserInputStateType), typeof(ValidateBehavior), new PropertyMetadata(OnActivatedChanged));

        public UserInputStateType Validate
        {
            get => (UserInputStateType)GetValue(ActivatedProperty);
            set => SetValue(ActivatedProperty, value);
        }

        private static void OnActivatedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var validateBehavior = (ValidateBehavior)dependencyObject;

            // Valid and Clean return early. This also covers the reset to Clean at the end of this
            // method, which calls this callback again.
            if (validateBehavior.Validate == UserInputStateType.Valid || validateBehavior.Validate == UserInputStateType.Clean)
            {
                return;
            }

            var window = Window.GetWindow(validateBehavior.AssociatedObject);
            // The position is cut to whole pixels. A Left of 100.7 is stored and later restored as
            // 100.
            var xOriginal = (int)window.Left;
            var yOriginal = (int)window.Top;
            var amplitude = 0;

            Random rand = new Random();

            // The loop runs 51 times, from 0 through 50. Random.Next has an exclusive upper bound,
            // so each step offsets the window 1 to 14 pixels right and down from the start. With x
            // = 100, Left ranges from 101 to 114.
            for (int x = 0; x <= 50; x++)
            {
                amplitude = rand.Next(xOriginal + 1, xOriginal + 15);
                window.Left = amplitude;
                amplitude = rand.Next(yOriginal + 1, yOriginal + 15);
                window.Top = amplitude;
            }

            window.Left = xOriginal;
            window.Top = yOriginal;

            // Callbacks fire only when the value actually changes. Resetting to Clean lets the
            // next Invalid trigger a shake again.
            validateBehavior.Validate = UserInputStateType.Clean;
        }
    }
}
