namespace pangolin
{
    /// <summary>
    /// Checks the characters typed into a player name.
    /// </summary>
    public static class CharUtils
    {
        /// <summary>
        /// For an input field's onValidateInput: the character to add, or '\0' to refuse it.
        /// Letters, digits, '-', '_' and '.' are taken; a space only between words.
        /// </summary>
        public static char ValidateNameInput(string text, int charIndex, char addedChar)
        {
            if (char.IsLetterOrDigit(addedChar) || addedChar == '-' || addedChar == '_' || addedChar == '.')
            {
                return addedChar;
            }

            if (addedChar == ' ' && charIndex > 0 && text[charIndex - 1] != ' ')
            {
                return addedChar;
            }

            return '\0';
        }
    }
}
