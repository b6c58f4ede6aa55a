using System;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    /// Represents a mapping from a scanner keyboard input to a displayable character.
    /// </summary>
    [Serializable]
    public class KeyMapping
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Virtual Key code from the barcode scanner input.
        /// </summary>
        public int VirtualKeyCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Ctrl key modifier is required.
        /// </summary>
        public bool Ctrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Shift key modifier is required.
        /// </summary>
        public bool Shift { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Alt key modifier is required.
        /// </summary>
        public bool Alt { get; set; }

        /// <summary>
        /// Gets or sets the display name for this key mapping.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the character that this mapping represents.
        /// </summary>
        public char MappedCharacter { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyMapping"/> class.
        /// </summary>
        public KeyMapping()
        {
            // Starts empty so ToString does not return null unless DisplayName is later set to
            // null.
            this.DisplayName = string.Empty;
        }

        /// <summary>
        /// Checks if this mapping matches the given key input and modifier states.
        /// </summary>
        /// <param name="vkCode">The virtual key code.</param>
        /// <param name="ctrlPressed">True if Ctrl is pressed.</param>
        /// <param name="shiftPressed">True if Shift is pressed.</param>
        /// <param name="altPressed">True if Alt is pressed.</param>
        /// <returns>True if the mapping matches.</returns>
        public bool Matches(int vkCode, bool ctrlPressed, bool shiftPressed, bool altPressed)
        {
            // Every modifier must equal the pressed state exactly. A mapping with Shift false does
            // not match while Shift is held.
            return this.VirtualKeyCode == vkCode && 
                   this.Ctrl == ctrlPressed && 
                   this.Shift == shiftPressed && 
                   this.Alt == altPressed;
        }

        /// <summary>
        /// Returns a string representation of the key mapping.
        /// </summary>
        /// <returns>The display name.</returns>
        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
