/*
 * Stores tag numbers in upper case, so "e2a1" is kept as "E2A1" and null stays null.
 */
using System;

namespace Torrimex.Client.Model.Dto.Tags
{
    public class TagSummaryDto
    {
        private string _tagNumber;
        public string TagNumber
        {
            get => _tagNumber;
            set => _tagNumber = value?.ToUpper();
        }
    }
}
